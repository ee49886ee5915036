// Mouse buttons by their Input.GetMouseButton index.
public enum Mouse
{
    LEFT = 0
}
