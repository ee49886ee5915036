/*
 * Starts a dream puzzle when the node begins, then reveals and enables a nav button when the
 * puzzle completes. Clicking the button disables its input, completes the content node and turns
 * off the controller cursor.
 */
using Puzzles.Dream;
using UnityEngine;

namespace Levels.Together
{
  public class TogetherLevelPanelDrawing : AbstractTogetherLevelInteractivePanel
  {
    [SerializeField]
    private DreamPuzzle _puzzle;

    [SerializeField]
    private NavButton _navButton;

    protected override void Start()
    {
      base.Start();
      _puzzle.OnPuzzleCompleteEvent += OnPuzzleComplete;
      _navButton.OnClickEvent += OnNextButtonClick;
    }

    void OnNextButtonClick()
    {
      _navButton.ControllerInputEnabled = false;
      CompleteContentNode();
      CursorManager.Instance.DisableControllerCursor();
    }

    void OnPuzzleComplete(AbstractPuzzle puzzle)
    {
      _navButton.SetState(NavButtonState.Visible);
      _navButton.ControllerInputEnabled = true;
    }

    protected override void OnNodeStart()
    {
      base.OnNodeStart();
      _puzzle.StartPuzzle();
    }
  }
}
