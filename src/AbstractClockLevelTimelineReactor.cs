/*
 * Turns the camera's x position into a timeline value for subclasses, measured against this
 * object's x-offset Position. The window around Position reaches FrustumHeight * _startDistance to
 * the left and FrustumHeight * _endDistance to the right, so it grows with the object's depth from
 * the camera. Subclasses read TimelineValue each frame after checking that Camera is not null.
 * Gizmos draw the window and a sphere at the current value.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AbstractClockLevelTimelineReactor : AbstractMonoBehaviour
{
    [SerializeField]
    [Tooltip("The percentage-of-ScreenHeight (in X) distance from the camera where ClockLevelFadeSequence will begin to fade in")]
    [Range(0f, 1f)]
    protected float _startDistance = 0.5f;

    [SerializeField]
    [Tooltip("The percentage-of-ScreenHeight (in X) distance from the camera where ClockLevelFadeSequence will begin to fade out")]
    [Range(0f, 1f)]
    protected float _endDistance = 0.5f;

    [SerializeField]
    [Space(5)]
    protected float _xOffset;

    //--------------------------------------
    // GETTERS/SETTERS
    //--------------------------------------

    protected virtual Camera Camera
    {
        // Null while no ClockLevelCamera is enabled. FrustumHeight, TimelineValue and the gizmos
        // all dereference it, so callers test this first.
        get { return ClockLevelCamera.Instance == null ? null : ClockLevelCamera.Instance.Camera; }
    }

    protected virtual float FrustumHeight
    {
        // The frustum height is taken at the z gap between this object and the camera, so deeper
        // objects get wider windows.
        get { return Camera.GetFrustumHeight(Mathf.Abs(transform.position.z - Camera.transform.position.z)); }
    }

    protected virtual Vector3 Position
    {
        get { return transform.position + new Vector3(_xOffset, 0, 0); }
    }

    protected virtual float TimelineValue
    {
        // Example: Position.x 10, FrustumHeight 8, _startDistance 0.5 and _endDistance 0.25 give a
        // window from 6 to 12, and the camera's x is placed within it.
        get { return MathUtils.GetPercentage(Position.x - (FrustumHeight * _startDistance), Position.x + (FrustumHeight * _endDistance), Camera.transform.position.x); }
    }

    //--------------------------------------
    // PRIVATE AND PROTECTED METHODS
    //--------------------------------------

    protected virtual void OnDrawGizmos()
    {
        // Unselected objects draw faint, at 0.15 alpha, so many reactors don't clutter the scene.
        DrawGizmos(0.15f);
    }

    protected virtual void OnDrawGizmosSelected()
    {
        DrawGizmos(1);
    }

    protected virtual void DrawGizmos(float alpha)
    {
        if (Camera == null)
            return;

        // Multiplying by (1,1,1,a) scales only alpha and keeps the base RGB.
        Gizmos.color = Color.black * new Color(1, 1, 1, alpha * 0.5f);

        // vertOffset is half the frustum height. The short line at the transform spans half of
        // that, and dotted lines link it to the full-height line at the offset Position.
        Vector3 vertOffset = new Vector3(0, FrustumHeight * 0.5f, 0);
        Gizmos.DrawLine(transform.position + vertOffset * 0.5f, transform.position - vertOffset * 0.5f);

        GizmosPlus.DrawLineDotted(transform.position + vertOffset * 0.5f, Position + vertOffset * 0.5f, 0.01f, 0.25f);
        GizmosPlus.DrawLineDotted(transform.position - vertOffset * 0.5f, Position - vertOffset * 0.5f, 0.01f, 0.25f);

        Gizmos.DrawLine(Position + vertOffset, Position - vertOffset);
        // Vector3.left * 2 makes 4-unit-wide horizontal caps at the top and bottom of the Position
        // line.
        Gizmos.DrawLine((Position + vertOffset) - Vector3.left * 2, (Position + vertOffset) + Vector3.left * 2);
        Gizmos.DrawLine((Position - vertOffset) - Vector3.left * 2, (Position - vertOffset) + Vector3.left * 2);

        Gizmos.color = Color.white * new Color(1, 1, 1, alpha);

        Vector3 horOffset = new Vector3(FrustumHeight, 0, 0);
        Vector3 start = Position - horOffset * _startDistance;
        Vector3 end = Position + horOffset * _endDistance;
        GizmosPlus.DrawLineDashed(Position, start, 0.4f);
        GizmosPlus.DrawLineDashed(start + Vector3.up * 2, start + Vector3.down * 2, 0.4f);
        GizmosPlus.DrawLineDashed(Position, end, 0.4f);
        GizmosPlus.DrawLineDashed(end + Vector3.up * 2, end + Vector3.down * 2, 0.4f);

        Gizmos.color = Color.white * 2;
        // Vector3.Lerp clamps its t, so the sphere stays between the start and end markers even if
        // TimelineValue leaves 0..1.
        Gizmos.DrawSphere(Vector3.Lerp(start, end, TimelineValue), 0.1f);
    }
}
