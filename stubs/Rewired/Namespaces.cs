// Stand-in for Rewired.UI.ControlMapper and Rewired.Utils: src imports these namespaces but uses nothing from them; one type each keeps the namespaces present.
namespace Rewired.UI.ControlMapper
{
	public class ControlMapper : UnityEngine.MonoBehaviour
	{
	}
}

namespace Rewired.Utils
{
	public static class MathTools
	{
	}
}
