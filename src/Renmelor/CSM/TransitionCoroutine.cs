namespace Renmelor.CSM
{
	// The former name of TransitionProperties; TransitionCoroutine.Type is its Type.
	public class TransitionCoroutine : TransitionProperties
	{
	}
}
