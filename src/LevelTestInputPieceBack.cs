/*
 * Tapping cycles this object's material colour through a fixed palette. A long press toggles the
 * scale between the original and double that, with an elastic tween. Needs a Touchable and a
 * Renderer on the same object.
 */
using UnityEngine;

[RequireComponent(typeof(Touchable))]
public class LevelTestInputPieceBack : AbstractMonoBehaviour
{
    private static Color[] COLORS = new Color[]
    {
        Color.red,
        Color.yellow,
        Color.green,
        Color.cyan,
        Color.blue,
        Color.magenta,
    };

    private Vector3 _startScale;
    private bool _longPressToggle;
    /// <summary>
    /// Starting at -1 makes the first tap land on index 0, red.
    /// </summary>
    private int _colorIndex = -1;
    private Material _material;

    private Touchable _touchable;

    protected override void Awake()
    {
        base.Awake();

        _startScale = transform.localScale;
        _touchable = GetComponent<Touchable>();
        // Uses the per-object material instance, so tints stay on this piece.
        _material = GetComponent<Renderer>().material;
        _touchable.OnTapEvent += OnTap;
        _touchable.OnLongPressEvent += OnLongPress;
    }

    protected void OnTap(TouchInfo touch)
    {
        // Repeat wraps the index: after magenta at index 5, the next tap gives 0.
        _colorIndex = (int)Mathf.Repeat(_colorIndex + 1, COLORS.Length);
        _material.color = COLORS[_colorIndex];
    }

    protected void OnLongPress(TouchInfo touch)
    {
        _longPressToggle = !_longPressToggle;

        if (_longPressToggle)
        {
            // SetSize multiplies the scale captured in Awake, so 2 means twice the original and 1
            // restores it.
            TweenValue(1, 2, 0.8f, Easing.Type.ElasticOut, SetSize);
        }
        else
        {
            TweenValue(2, 1, 0.8f, Easing.Type.ElasticOut, SetSize);
        }
    }

    private void SetSize(float value)
    {
        transform.localScale = _startScale * value;
    }
}
