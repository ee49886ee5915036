/*
 * Copies this object's transform position into its CameraRegion in Awake, Update, LateUpdate and
 * both gizmo callbacks, recalculating once in Awake. Unselected gizmos are faint and have no
 * aspect previews; selected gizmos are drawn at full strength with previews.
 */
using UnityEngine;

public class CameraRegionComponent : AbstractMonoBehaviour
{
    public CameraRegion region = new CameraRegion();

    protected override void Awake()
    {
        base.Awake();

        region.Position = transform.position;
        region.Recalculate();
    }

    protected override void Update()
    {
        base.Update();

        region.Position = transform.position;
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();

        region.Position = transform.position;
    }

    protected virtual void OnDrawGizmos()
    {
        region.Position = transform.position;
        region.DrawGizmos(0.25f, false);
    }
    protected virtual void OnDrawGizmosSelected()
    {
        region.Position = transform.position;
        region.DrawGizmos(1.0f, true);
    }
}
