// Stand-in for Rewired's controllers and templates (namespace Rewired): a joystick records the vibration it is given.
namespace Rewired
{
	public enum ControllerType { Keyboard, Mouse, Joystick, Custom }

	public abstract class Controller
	{
		public string name { get; }
		public bool isConnected { get; } = true;
		public abstract ControllerType type { get; }

		protected Controller(string name)
		{
			this.name = name;
		}
	}

	public class Joystick : Controller
	{
		public bool supportsVibration { get; }
		public float leftMotorLevel { get; private set; }
		public float rightMotorLevel { get; private set; }
		public float leftMotorDuration { get; private set; }
		public float rightMotorDuration { get; private set; }
		public override ControllerType type => ControllerType.Joystick;

		internal Joystick(string name, bool supportsVibration) : base(name)
		{
			this.supportsVibration = supportsVibration;
		}

		public void SetVibration(float leftMotorLevel, float rightMotorLevel, float leftMotorDuration, float rightMotorDuration)
		{
			this.leftMotorLevel = leftMotorLevel;
			this.rightMotorLevel = rightMotorLevel;
			this.leftMotorDuration = leftMotorDuration;
			this.rightMotorDuration = rightMotorDuration;
		}
	}

	public interface IControllerTemplate
	{
	}

	public interface IControllerTemplateAxis
	{
		float value { get; }
	}

	public interface IGamepadTemplate : IControllerTemplate
	{
	}
}
