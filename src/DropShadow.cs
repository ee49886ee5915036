/*
 * Places a shadow under a jigsaw piece and grows it as the piece rises. Each frame, and on Reset
 * and OnValidate in the editor, SetPosition offsets it by distance at a fixed world angle and
 * along local forward by zDepth scaled with height; SetScale enlarges it by the same height
 * factor.
 */
using Puzzles.Jigsaw;
using UnityEngine;

public class DropShadow : AbstractMonoBehaviour 
{
	private const    float                       MIN_DISTANCE = 0.01f;

	public           float                       angle;
	public           float                       distance;
	public           float                       zDepth;
	public           float                       scale = 0.01f;

	private         Vector3                     _vector;
	private         JigsawPuzzle                _puzzle;
    private         JigsawPuzzlePiece           _piece;

    public JigsawPuzzle       Puzzle
    {
        get
        {
            if (_puzzle == null) _puzzle = GetComponentInParent<JigsawPuzzle>();
            return _puzzle;
        }
    }

    public JigsawPuzzlePiece Piece
    {
        get
        {
            if (_piece == null) _piece = GetComponentInParent<JigsawPuzzlePiece>();
            return _piece;
        }
    }


    /// <summary>
    /// Piece height over the puzzle's dragging height, floored at 0.01; e.g. z 0.5 with
    /// draggingHeight 1 gives 0.5, and scale 0.01 then sets the shadow's scale to 1.005.
    /// </summary>
    private float _offsetParameter => Mathf.Max(Piece.transform.position.z, MIN_DISTANCE) / Puzzle.draggingHeight;

    #region Monobehaviour
    protected override void Reset()
    {
        base.Reset();
        SetPosition();
    }

    protected virtual void OnValidate()
    {
        SetPosition();
    }

    protected override void Update()
    {
        base.Update();

        SetPosition();
        SetScale();
    }
    #endregion

    #region Methods
    public void SetScale()
    {
        float        grow = 1f + scale * _offsetParameter;

        transform.SetScale(grow, grow, grow);
    }

    public void SetPosition()
    {
        // Undoing the parent's rotation keeps the offset direction fixed in world space while the
        // piece turns.
        _vector              = Quaternion.Inverse(transform.parent.rotation) * Quaternion.Euler(0f, 0f, angle) * Vector3.up * distance;
        transform.localPosition = _vector + _offsetParameter * Vector3.forward * zDepth;
        transform.localEulerAngles = new Vector3(0f, 180f, 0f);
    }
    #endregion
}
