/*
 * Gives an edge's left or right traversal direction, visible only inside this assembly.
 */
namespace ClipperLib {  
    enum Direction
    {
        dRightToLeft,
        dLeftToRight
    };
}
