/*
 * Runs a vertically scrolled strip of puzzle groups. When the scroll reaches the next group's
 * camera region, scrolling is locked and the camera is tweened onto that group.
 * coroutine_NextPuzzle advances the index, activates and starts the following group, re-enables
 * scrolling from the camera's current height and shows a scroll arrow. Once every group is solved,
 * it starts the end node and reveals the end-level button. _currentPuzzleIndex and
 * _currentPuzzleShowing together decide when a group counts as reached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Levels.Separate
{
  public class SeparateLevel : AbstractLevel
  {
    /// <summary>
    /// How far before a group's region the scroll counts as reaching it; see the check in Update.
    /// </summary>
    const float SCROLL_THRESHOLD = 0.2f;
    /// <summary>
    /// The intro's next button appears after half of this delay, which is 1 second.
    /// </summary>
    const float NAV_BUTTON_DELAY = 2;

    [SerializeField]
    ContentNode _intro;

    [SerializeField]
    SeparateLevelCompoundPuzzle[] _puzzleGroups;

    [SerializeField]
    NavButton _endLevelButton;

    [SerializeField]
    NavButton _introNextButton;

    [SerializeField]
    ContentNode _endLevelNode;

    [SerializeField]
    StripScroller _stripScroller;

    [SerializeField]
    SpriteRenderer _scrollArrow;

    /// <summary>
    /// Index of the next group to reveal. It reaches _puzzleGroups.Length after the last group,
    /// which stops the scroll check in Update.
    /// </summary>
    int _currentPuzzleIndex;
    /// <summary>
    /// Set once the current group has been scrolled to, so OnFrameScrolled fires only once per
    /// group until coroutine_NextPuzzle clears it.
    /// </summary>
    bool _currentPuzzleShowing;

    Vector3 _scrollArrowOffset;
    /// <summary>
    /// Resting spot of the arrow. SetScrollPosition eases the arrow from 0.04 units above this
    /// point down onto it.
    /// </summary>
    Vector3 _scrollArrowPosition;
    bool _isArrowShowing;

    /// <summary>
    /// Kept so that a later show or hide can stop a running tween before starting another, which
    /// stops two tweens from fighting over the arrow.
    /// </summary>
    IEnumerator _arrowFadeCoroutine;
    IEnumerator _arrowMoveCoroutine;

    protected override void Start()
    {
      base.Start();

      LevelCamera.Instance.SetDelayed(_intro.CameraRegion);

      _endLevelButton.OnClickEvent += OnNextLevelButtonPressed;
      _endLevelButton.SetStateImmediate(NavButtonState.Hidden);


      _introNextButton.OnClickEvent += OnIntroNextButtonPressed;
      _introNextButton.SetStateImmediate(NavButtonState.Hidden);
      TimeDelayedCallback(NAV_BUTTON_DELAY / 2, () => _introNextButton.SetState(NavButtonState.Visible));

      for(int i = 0; i < _puzzleGroups.Length; i ++)
      {
        _puzzleGroups[i].OnPuzzleCompleteEvent += OnPuzzleComplete;
      }
    }

    protected override void Update() 
    {
      base.Update();

      // ScrollPosition is set to the negated camera height, so a group whose region has y = -10
      // counts as reached once ScrollPosition exceeds 9.8. The index bound is tested first so the
      // array is never indexed past its end.
      if(_currentPuzzleIndex < _puzzleGroups.Length && !_currentPuzzleShowing && _stripScroller.ScrollPosition > -_puzzleGroups[_currentPuzzleIndex].CameraRegion.Position.y - SCROLL_THRESHOLD)
      {
        OnFrameScrolled();
      }

      // Hide the scrolling arrow if out of view
      if(_isArrowShowing && _scrollArrow.transform.position.y > LevelCamera.Instance.transform.position.y)
      {
        HideScrollArrow();
      }
    }

    void OnFrameScrolled()
    {
      _currentPuzzleShowing = true;
      // Scrolling stays locked while the camera moves onto the group; coroutine_NextPuzzle enables
      // it again.
      _stripScroller.DisableScrolling();

      // Copies the current region so the tween starts from where the camera was, even though the
      // camera moves during the tween.
      CameraRegion start = new CameraRegion(LevelCamera.Instance.CurrentRegion);      

      Easing.TweenValue(0, 1, 1, Easing.Type.QuadOut, (float t) => {
        // Only y is animated, over one second with QuadOut. The target is re-read from the current
        // index at every step.
        LevelCamera.Instance.transform.SetLocalPosition(y: Mathf.Lerp(start.Center.y, _puzzleGroups[_currentPuzzleIndex].CameraRegion.Center.y, t)); 
      });
    }

    void OnPuzzleComplete(AbstractPuzzle puzzle)
    {
    }

    void OnIntroNextButtonPressed()
    {
      _intro.CompleteNode();
    }

    void OnNextLevelButtonPressed()
    {
      CompleteLevel();
    }

    void ShowScrollArrow(CameraRegion region)
    {
      _scrollArrow.enabled = true;
      // The arrow rests at the completed region's center plus the offset.
      _scrollArrowPosition = region.Center + _scrollArrowOffset;

      // Stops any running tweens so they can't overwrite the new fade and move.
      if(_arrowMoveCoroutine != null)
      {
        StopCoroutine(_arrowMoveCoroutine);
      }

      if(_arrowFadeCoroutine != null)
      {
        StopCoroutine(_arrowFadeCoroutine);
      }

      _arrowFadeCoroutine = Easing.tweenValue_cr(0, 1, 1.5f, Easing.Type.QuadOut, SetScrollAlpha);
      _arrowMoveCoroutine = Easing.tweenValue_cr(0, 1, 1.5f, Easing.Type.QuadOut, SetScrollPosition);

      StartCoroutine(_arrowFadeCoroutine);
      StartCoroutine(_arrowMoveCoroutine);

      _isArrowShowing = true;
    }

    void HideScrollArrow()
    {
      // Lowers the rest point by the same 0.04 that the show tween uses. The move tween is not
      // stopped, so if it is still running it eases toward this lower point.
      _scrollArrowPosition += Vector3.down * 0.04f;

      if (_arrowFadeCoroutine != null)
      {
        StopCoroutine(_arrowFadeCoroutine);
      }

      // Fades out over 1.5 s and only then disables the renderer. If ShowScrollArrow stops this
      // tween first, the renderer stays enabled.
      _arrowFadeCoroutine = Easing.tweenValue_cr(1, 0, 1.5f, Easing.Type.QuadOut, SetScrollAlpha, () =>
      {
        _scrollArrow.enabled = false;
      });

      StartCoroutine(_arrowFadeCoroutine);
      _isArrowShowing = false;
    }

    void SetScrollAlpha(float alpha)
    {
      _scrollArrow.color = new Color(_scrollArrow.color.r, _scrollArrow.color.g, _scrollArrow.color.b, alpha);
    }

    void SetScrollPosition(float t)
    {
      // At t = 0 the arrow sits 0.04 units above its rest point, and at t = 1 it settles onto it.
      _scrollArrow.transform.position = Vector3.Lerp(_scrollArrowPosition + (Vector3.up * 0.04f), _scrollArrowPosition, t);
    }

    IEnumerator coroutine_NextPuzzle(AbstractPuzzle completedPuzzle)
    {
      // Waits one second after a completion before revealing the next group.
      yield return new WaitForSeconds(1f);

      // Show next puzzle group (if any)
      _currentPuzzleIndex ++;
      _currentPuzzleShowing = false;

      if(_currentPuzzleIndex < _puzzleGroups.Length)
      {
        _puzzleGroups[_currentPuzzleIndex].gameObject.SetActive(true);
        _puzzleGroups[_currentPuzzleIndex].ContentNode.StartNode();
      }

      _stripScroller.EnableScrolling();
      // Syncs the strip to the camera's current height, so scrolling resumes from where the camera
      // tween left off.
      _stripScroller.ScrollPosition = -LevelCamera.Instance.transform.position.y;

      ShowScrollArrow(completedPuzzle.CameraRegion);


      // Check if all groups are complete
      foreach(SeparateLevelCompoundPuzzle p in _puzzleGroups)
      {
        if(!p.IsSolved)
        {
          yield break;
        }
      }

      // Reached only when no group is unsolved. With an empty group array, it is reached straight
      // away.
      _endLevelNode.StartNode();
      _endLevelButton.SetState(NavButtonState.Visible);
    }

  }
}
