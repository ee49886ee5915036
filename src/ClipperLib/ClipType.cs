/*
 * Selects the boolean operation used to combine subject and clip polygons.
 */
namespace ClipperLib {
    public enum ClipType
    {
        ctIntersection,
        ctUnion,
        ctDifference,
        ctXor
    };
}
