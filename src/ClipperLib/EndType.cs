/*
 * Closure or end-cap style for offset paths: closed, butt, square or round.
 */
namespace ClipperLib {
    public enum EndType
    {
        etClosedPolygon,
        etClosedLine,
        etOpenButt,
        etOpenSquare,
        etOpenRound
    };
}
