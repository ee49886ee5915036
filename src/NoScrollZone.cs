/*
 * Enables its Collider2D while a puzzle is in progress. Starting _puzzle turns it on. Completing
 * _puzzle turns it off, or completing _lastPuzzle instead when _multiplePuzzles is set and
 * _lastPuzzle is assigned.
 */
using UnityEngine;

public class NoScrollZone : AbstractMonoBehaviour
{
    [SerializeField]
    private AbstractPuzzle _puzzle;

    [SerializeField]
    private bool _multiplePuzzles;

    [SerializeField]
    [Hide("_multiplePuzzles")]
    private AbstractPuzzle _lastPuzzle;

    [SerializeField]
    private bool _enabledAtStart;

    private Collider2D _collider;
    public bool IsEnabled { get { return _collider.enabled; } }

    protected override void Awake()
    {
        base.Awake();
        // Expects a Collider2D on the same object and a non-null _puzzle. Awake subscribes to the
        // puzzle events first, then applies _enabledAtStart.
        _collider = GetComponent<Collider2D>();
        _puzzle.OnPuzzleStartEvent += OnPuzzleStart;

        if (_multiplePuzzles && _lastPuzzle != null)
        {
            _lastPuzzle.OnPuzzleCompleteEvent += OnPuzzleComplete;
        }
        else
        {
            _puzzle.OnPuzzleCompleteEvent += OnPuzzleComplete;
        }

        _collider.enabled = _enabledAtStart;
    }

    private void OnPuzzleComplete(AbstractPuzzle puzzle)
    {
        _collider.enabled = false;
    }

    private void OnPuzzleStart(AbstractPuzzle puzzle)
    {
        _collider.enabled = true;
    }

    public void SetEnabled(bool on)
    {
        _collider.enabled = on;
    }
}
