/*
 * Drives a draggable piece. Each frame it eases its scale toward 1 while the Touchable is targeted
 * and toward 0.5 otherwise. It also eases its world x toward the x of the last
 * LevelTestInputPieceBack it was dropped on.
 */
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent(typeof(Touchable))]
public class LevelTestInputPieceFront : AbstractMonoBehaviour
{
    private const float SCALE_SPEED = 10f;
    private const float MOVE_SPEED = 10f;

    private Touchable _touchable;

    /// <summary>
    /// Target world x. It starts at 0, so the piece drifts toward x = 0 until its first valid drop;
    /// drops on any other object leave it unchanged.
    /// </summary>
    private float _x;

    protected override void Awake()
    {
        base.Awake();

        _touchable = GetComponent<Touchable>();
        _touchable.OnDropEvent += OnDrop;
    }

    protected override void Update()
    {
        base.Update();

        float scale = 0.5f;
        if (_touchable.IsTargeted)
        {
            scale = 1f;
        }
        transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * scale, LocalDeltaTime * SCALE_SPEED);

        transform.SetPosition(x: Mathf.Lerp(transform.position.x, _x, LocalDeltaTime * MOVE_SPEED));
    }

    private void OnDrop(TouchInfo touch)
    {
        if (touch.dropTarget.GetComponent<LevelTestInputPieceBack>() == null)
        {
            return;
        }

        _x = touch.dropTarget.transform.position.x;
    }
}
