/*
 * Lists the available triangulation algorithms, and only the Delaunay sweep appears.
 */
namespace Poly2Tri {
    public enum TriangulationAlgorithm
    {
        DTSweep
    };
}
