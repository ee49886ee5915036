/// <summary>
/// Concrete mesh slice behaviour that adds nothing to its abstract base.
/// </summary>
public class DefaultSliceBehaviour : AbstractMeshSliceBehaviour
{

}
