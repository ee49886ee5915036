using UnityEngine;

public static class GameObjectExtensions
{
    // The bounds around every 3D and 2D collider on the object and its children; an object without
    // colliders gives empty bounds at its position.
    public static Bounds GetColliderBounds(this GameObject gameObject)
    {
        Bounds? bounds = null;
        foreach (Collider collider in gameObject.GetComponentsInChildren<Collider>())
            bounds = Encapsulate(bounds, collider.bounds);
        foreach (Collider2D collider in gameObject.GetComponentsInChildren<Collider2D>())
            bounds = Encapsulate(bounds, collider.bounds);
        return bounds ?? new Bounds(gameObject.transform.position, Vector3.zero);
    }

    public static void SetLayerRecursively(this GameObject gameObject, Layers layer)
    {
        gameObject.layer = (int)layer;
        foreach (Transform child in gameObject.transform)
            child.gameObject.SetLayerRecursively(layer);
    }

    public static void DestroyChildren(this GameObject gameObject)
    {
        gameObject.transform.DestroyChildren();
    }

    private static Bounds Encapsulate(Bounds? bounds, Bounds other)
    {
        if (bounds == null)
            return other;
        Bounds result = bounds.Value;
        result.Encapsulate(other);
        return result;
    }
}
