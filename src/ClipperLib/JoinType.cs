/*
 * Corner style where offset edges meet: square, round or miter.
 */
namespace ClipperLib {
    public enum JoinType
    {
        jtSquare,
        jtRound,
        jtMiter
    };
}
