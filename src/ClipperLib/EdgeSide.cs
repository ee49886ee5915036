/*
 * Marks which side, left or right, an edge lies on; visible only inside this assembly.
 */
namespace ClipperLib {  
    enum EdgeSide { esLeft, esRight };
}
