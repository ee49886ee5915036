/*
 * Input kind to triangulate: free points, constrained edges or a polygon.
 */
namespace Poly2Tri {
    public enum TriangulationMode
    {
        Unconstrained,
        Constrained,
        Polygon
    };
}
