/*
 * Marks an object as a piece that lives in the Tray and keeps its state: out in play, slotted or
 * hidden. It sets the layer that follows from that state and stores the world position, scale and
 * rotation the Tray computes for its slot. Changing CurrentState switches layers and raises
 * OnStateChangedEvent, while setting TraySlotIndex only raises an event the Tray uses to reorder
 * its list.
 */
using UnityEngine;

[RequireComponent(typeof(Touchable))]
public class Trayable : AbstractMonoBehaviour
{
    public delegate void OnStateChangedHandler(State newState);
    public delegate void OnSlotIndexChangedHandler(Trayable trayable, int newSlot);

    public enum State
    {
        NotSlotted,
        Slotted,
        Hidden
    }

    #region Public Events
    /// <summary>
    /// The Tray subscribes to this for every listed piece in its Start.
    /// </summary>
    public event OnSlotIndexChangedHandler OnSlotIndexChangeEvent;
    public event OnStateChangedHandler OnStateChangedEvent;
    /// <summary>
    /// Raised only through FireTrayStateChangedEvent, which the Tray calls after pulling a piece
    /// out, separately from the state setter.
    /// </summary>
    public event OnStateChangedHandler OnTrayStateChangedEvent;
    #endregion

    /// <summary>
    /// Trayable's Position, Scale, and Rotation as seen in Tray
    /// </summary>
    public Vector3 Position { get { return _position; } }
    public Vector3 Scale { get { return _scale; } }
    public Quaternion Rotation { get { return _rotation; } }

    /// <summary>
    /// Captured once in Awake from the object's colliders.
    /// </summary>
    public Bounds Bounds { get; private set; }

    [SerializeField]
    private Vector2 _positionOffset = Vector2.zero;

    [SerializeField]
    private State _currentState;
    public State CurrentState
    {
        get {
           
            return _currentState;
        }
        // Runs HandleStateChange on every assignment, even when the value does not change.
        set
        {
            _currentState = value;
            HandleStateChange();
        }
    }

    public int TraySlotIndex
    {
        set 
        {
            if(OnSlotIndexChangeEvent != null)
            {
                OnSlotIndexChangeEvent(this, value);
            }
        }
    }

    private Touchable _touchable;

    /// <summary>
    /// Assigned at runtime by Tray.Start and null before that.
    /// </summary>
    [System.NonSerialized]
    public Transform slotTransform;

    private Vector3 _position = Vector3.one;
    private Vector3 _scale = Vector3.one;
    private Quaternion _rotation = Quaternion.identity;

    protected override void Awake()
    {
        base.Awake();

        _touchable = GetComponent<Touchable>();
        Bounds = gameObject.GetColliderBounds();
    }

    public void SetTrayTransformValues(Vector3 position, Vector3 scale, Quaternion rotation)
    {
        // The offset is divided by the tray's pixel thickness and scaled by PieceSize before being
        // added in world space. For example, an offset of (10, 0) with thickness 192 and size 0.2
        // adds about 0.0104 on x. Tray.Instance must exist.
        _position = position + (Vector3)_positionOffset / (float)Tray.Instance.PixelThickness * Tray.Instance.PieceSize;
        _scale = scale;
        _rotation = rotation;
    }

    public void FireTrayStateChangedEvent(State newState)
    {
        if (OnTrayStateChangedEvent != null) OnTrayStateChangedEvent(newState);
    }

    protected virtual void HandleStateChange()
    {
        // Only NotSlotted goes to Default; Slotted and Hidden both use the Trayed layer. Listeners
        // are notified after the layer change.
        switch (_currentState)
        {
            case State.NotSlotted:
                gameObject.SetLayerRecursively(Layers.Default);
                break;

            default:
                gameObject.SetLayerRecursively(Layers.Trayed);
                break;
        }
        
        if(OnStateChangedEvent != null)
        {
            OnStateChangedEvent(CurrentState);
        }
    }

}
