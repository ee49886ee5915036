/// <summary>
/// Psd image slicer component that adds nothing to AbstractImageSlicer.
/// </summary>
public class PsdImageSlicer : AbstractImageSlicer
{

}
