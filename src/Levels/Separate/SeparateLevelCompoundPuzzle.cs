/*
 * Groups several child puzzles into one puzzle. The group counts as solved only after all children
 * are solved and, if a next button is assigned, that button is pressed. Each child's completion
 * event calls CheckPuzzles. On the first pass where every child is solved, it can tween jigsaw
 * pieces to their solution spots. One second later it shows the next button and shrinks the camera
 * region to 70% of its height. Input toggling and centering cast every child to JigsawPuzzle,
 * which throws if a child is another puzzle type.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Levels.Separate
{
  public class SeparateLevelCompoundPuzzle : AbstractPuzzle 
  {
    [SerializeField]
    AbstractPuzzle[] _puzzles;

    [SerializeField]
    NavButton _nextButton;

    [SerializeField]
    bool _centerPiecesOnComplete;

    /// <summary>
    /// Set once the group first completes, so later child events don't run completion again.
    /// </summary>
    bool _isComplete;

    float _initialCameraRegionHeight;
    float _initialCameraRegionOffset;

    protected override void Start()
    {
      base.Start();

      foreach(AbstractPuzzle p in _puzzles)
      {
        p.OnPuzzleCompleteEvent += CheckPuzzles;
      }

      if(_nextButton != null)
      {
        _nextButton.SetStateImmediate(NavButtonState.Hidden);
        _nextButton.OnClickEvent += OnNextButtonPressed;
      }

      // Stores the starting height and offset so SetCameraRegion scales from the original size
      // instead of compounding across tween steps.
      _initialCameraRegionHeight = CameraRegion.Size.y;
      _initialCameraRegionOffset = CameraRegion.Offset.y;
    }

    public void EnableInput()
    {
      foreach (AbstractPuzzle p in _puzzles)
      {
        Puzzles.Jigsaw.JigsawPuzzle j = (Puzzles.Jigsaw.JigsawPuzzle)p;
        j.draggingEnabled = true;
      }
    }

    public void DisableInput()
    {
      foreach (AbstractPuzzle p in _puzzles)
      {
        Puzzles.Jigsaw.JigsawPuzzle j = (Puzzles.Jigsaw.JigsawPuzzle)p;
        j.draggingEnabled = false;
      }
    }

    void CheckPuzzles(AbstractPuzzle completedPuzzle)
    {
      if (_isComplete) return;

      foreach(AbstractPuzzle p in _puzzles)
      {
        if(!p.IsSolved)
        {
          return;
        }
      }

      OnPuzzleGroupComplete();
      _isComplete = true;
    }
    
    void OnNextButtonPressed()
    {
      // Sets the inherited solved flag directly, so the group is solved when the button is
      // pressed, not when its children finish.
      _isSolved = true;
    }

    void OnPuzzleGroupComplete()
    {
      if(_centerPiecesOnComplete)
      {
        foreach(Puzzles.Jigsaw.JigsawPuzzle p in _puzzles)
        {
          CenterPieces(p);
        }        
      }

      StartCoroutine(coroutine_ShowNextButton());
    }

    void CenterPieces(Puzzles.Jigsaw.JigsawPuzzle puzzle)
    {
      // Enumerates the direct children of the puzzle's transform. Children without a piece
      // component map to null and are skipped.
      foreach(Puzzles.Jigsaw.JigsawPuzzlePiece p in puzzle.transform.Cast<Transform>().Select(p => p.GetComponent<Puzzles.Jigsaw.JigsawPuzzlePiece>()))
      {
        if (p == null) continue;
        // Pieces move to SolutionOffset over 2 s, while rotation resets within 0.1 s. The piece
        // component is then disabled.
        p.transform.TweenLocalPosition(p.transform.localPosition, p.SolutionOffset, 2, Easing.Type.QuadOut, null);
        p.transform.TweenLocalEulerAngles(p.transform.localRotation.eulerAngles, new Vector3(0, 0, 0), 0.1f, Easing.Type.QuadOut, null);
        p.enabled = false;
      }
    }

    void SetCameraRegion(float height)
    {
      float newHeight = _initialCameraRegionHeight * height;
      _cameraRegion.region.Size = new Vector2(_cameraRegion.region.Size.x, newHeight);
      // Shifts the offset by half the height that was lost. For example, with an initial height of
      // 10, offset 0 and factor 0.7, the new height is 7 and the offset becomes 1.5.
      _cameraRegion.region.Offset = new Vector2(_cameraRegion.region.Offset.x, _initialCameraRegionOffset + (_initialCameraRegionHeight - newHeight) / 2);
      _cameraRegion.region.Recalculate();
    }

    void ResizeCameraRegion()
    {
      // Tweens the height factor from 1 down to 0.7 over 2 s.
      Easing.TweenValue(1, 0.7f, 2, Easing.Type.QuadOut, SetCameraRegion);
    }

    IEnumerator coroutine_ShowNextButton()
    {
      yield return new WaitForSeconds(1);
      
      if(_nextButton != null)
      {
        _nextButton.SetState(NavButtonState.Visible);
        ResizeCameraRegion();
      }

      else
      {
        // Without a next button, the group marks itself solved one second after completion.
        _isSolved = true;
      }
    }
  }
}
