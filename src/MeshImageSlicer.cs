/// <summary>
/// Mesh-based image slicer component that adds nothing to AbstractImageSlicer.
/// </summary>
public class MeshImageSlicer : AbstractImageSlicer
{

}
