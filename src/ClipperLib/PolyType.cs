/*
 * Marks a path as subject or clip input to a boolean operation.
 */
namespace ClipperLib {
    public enum PolyType
    {
        ptSubject,
        ptClip
    };
}
