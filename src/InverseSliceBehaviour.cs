/// <summary>
/// Inverse mesh slice behaviour that adds nothing to its abstract base.
/// </summary>
public class InverseSliceBehaviour : AbstractMeshSliceBehaviour
{

}
