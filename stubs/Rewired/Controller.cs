// Stand-in for Rewired's controllers and templates (namespace Rewired): a joystick records the vibration it is given.
namespace Rewired
{
	public abstract class Controller
	{
		public string name { get; }
		public bool isConnected { get; } = true;
	}

	public class Joystick : Controller
	{
		/// <summary>
		/// This is always false here, yet SetVibration still records the levels, where Rewired
		/// reports what the device supports.
		/// </summary>
		public bool supportsVibration { get; }
		public float leftMotorLevel { get; private set; }
		public float rightMotorLevel { get; private set; }
		public float leftMotorDuration { get; private set; }
		public float rightMotorDuration { get; private set; }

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
	}

	public interface IGamepadTemplate : IControllerTemplate
	{
	}
}
