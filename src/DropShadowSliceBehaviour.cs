/// <summary>
/// Drop-shadow mesh slice behaviour that adds nothing to its abstract base.
/// </summary>
public class DropShadowSliceBehaviour : AbstractMeshSliceBehaviour
{

}
