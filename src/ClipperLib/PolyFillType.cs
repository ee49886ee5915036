/*
 * Winding rule deciding which regions count as filled: even-odd, non-zero, positive or negative.
 */
namespace ClipperLib {

    public enum PolyFillType
    {
        pftEvenOdd,
        pftNonZero,
        pftPositive,
        pftNegative
    };
}
