/// <summary>
/// Names the three coordinate axes for choosing a vector component.
/// </summary>
public enum Axis
{
  X, Y, Z
}
