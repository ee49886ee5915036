/// <summary>
/// Feathered-edges mesh slice behaviour that adds nothing to its abstract base.
/// </summary>
public class FeatheredEdgesSliceBehaviour : AbstractMeshSliceBehaviour
{

}
