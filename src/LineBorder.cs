/*
 * Draws a rectangular outline centred on the object with a LineRenderer, and lets size, line width
 * and colour be changed at runtime. Each property setter stores its value and pushes it to the
 * renderer straight away, and Start pushes the serialized values once.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class LineBorder : AbstractMonoBehaviour
{
    private const string PATH = "LineBorder";

    [SerializeField]
    private Vector2 _size = Vector2.one;
    [SerializeField]
    private float _thickness = 0.004f;
    [SerializeField]
    private Color _color = Color.black;

    private LineRenderer _renderer;

    public static LineBorder Create()
    {
        // Instantiates the LineBorder prefab from Resources. The overloads then set properties,
        // which relies on Awake having already assigned _renderer during Instantiate.
        return Instantiate(Resources.Load<LineBorder>(PATH));
    }

    public static LineBorder Create(Vector2 size)
    {
        LineBorder border = Create();
        border.Size = size;
        return border;
    }

    public static LineBorder Create(Vector2 size, float thickness)
    {
        LineBorder border = Create();
        border.Size = size;
        border.Thickness = thickness;
        return border;
    }

    public static LineBorder Create(Vector2 size, float thickness, Color color)
    {
        LineBorder border = Create();
        border.Size = size;
        border.Thickness = thickness;
        border.Color = color;
        return border;
    }

    public Vector2 Size
    {
        get
        {
            return _size;
        }
        set
        {
            _size = value;
            UpdateSize();
        }
    }

    public float Thickness
    {
        get
        {
            return _thickness;
        }
        set
        {
            _thickness = value;
            UpdateThickness();
        }
    }

    public Color Color
    {
        get
        {
            return _color;
        }
        set
        {
            _color = value;
            UpdateColor();
        }
    }

    protected override void Awake()
    {
        base.Awake();
        _renderer = GetComponent<LineRenderer>();

        // A private copy of the material keeps colour changes from affecting other objects that
        // share the original.
        _renderer.sharedMaterial = new Material(_renderer.sharedMaterial); // Make a local copy of these. 
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Destroy(_renderer.sharedMaterial);
    }

    protected override void Start()
    {
        base.Start();
        UpdateColor();
        UpdateSize();
        UpdateThickness();
    }

    private void UpdateSize()
    {
        Vector2 halfSize = _size / 2f;
        Vector3 topLeftPostion = new Vector3(-halfSize.x, halfSize.y);
        // Five points trace the rectangle clockwise from top-left and back to it. The first and
        // last points are pushed half a thickness left and up so the closing corner overlaps.
        // Example: size (2, 1) with thickness 0.004 gives (-1.002, 0.5), (1, 0.5), (1, -0.5), (-1,
        // -0.5), (-1, 0.502).
        _renderer.SetPositions(new Vector3[] {
            topLeftPostion + new Vector3(-_thickness / 2f, 0, 0),
            new Vector3(halfSize.x, halfSize.y, 0),
            new Vector3(halfSize.x, -halfSize.y, 0),
            new Vector3(-halfSize.x, -halfSize.y, 0),
            topLeftPostion + new Vector3(0, _thickness / 2f, 0),
        });
    }

    private void UpdateThickness()
    {
        // Only the width changes here. The corner offsets are rebuilt only when Size is set or
        // Start runs.
        _renderer.widthMultiplier = _thickness;
    }

    private void UpdateColor()
    {
        _renderer.sharedMaterial.color = _color;
    }
}
