/*
 * Base component for a rectangular drop area in grid minigames. Each instance adds itself to a
 * shared static list on Awake and leaves it on destroy, so other code can walk the live grids
 * through SceneCount and GetSceneGrid. Containment tests project the BoxCollider2D box through the
 * level camera into a screen rectangle, which is rebuilt on every test. The item hooks are
 * virtual: the base versions only log, and CanItemBeAdded refuses every item until a subclass
 * overrides it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Levels.Minigames.Grid {
  public abstract class AbstractGridMinigameGrid : AbstractMonoBehaviour {
    private const bool LOG = false;

    protected Rect           _screenRect;
    protected BoxCollider2D _collider;

    public abstract string GridID { get; }
    public abstract int    ItemCount { get; }
    
    public static int SceneCount => _grids.Count;
    /// <summary>
    /// The index must be from 0 to SceneCount - 1, and the order follows the registration order of
    /// the grids still alive.
    /// </summary>
    public static AbstractGridMinigameGrid GetSceneGrid(int index) => _grids[index];
    
    public virtual int GridPriority => 0;

    protected override void Awake() {
      base.Awake();

      // The Contains check keeps a grid from being listed twice if Awake runs again.
      if (!_grids.Contains(this)) _grids.Add(this);

      _collider = GetComponent<BoxCollider2D>();
      // A collider is added when missing because UpdateScreenRect reads its offset and size.
      if (_collider == null) _collider = gameObject.AddComponent<BoxCollider2D>();
    }

    protected override void OnDestroy() {
      base.OnDestroy();

      if (_grids.Contains(this)) _grids.Remove(this);
    }


    public void UpdateScreenRect() {
      var simpleCenter = transform.position + (Vector3)_collider.offset;
      // Resetting to default first means nothing from the previous rect survives; min and max
      // become the projected lower-left and upper-right corners of the collider box.
      _screenRect = default;
      _screenRect = _screenRect.SetMin(LevelCamera.Instance.Camera.WorldToScreenPoint(simpleCenter - (Vector3)_collider.size / 2f));
      _screenRect = _screenRect.SetMax(LevelCamera.Instance.Camera.WorldToScreenPoint(simpleCenter + (Vector3)_collider.size / 2f));
    }

    public bool ContainsWorldPoint(Vector3 point) {
      UpdateScreenRect();
      // The world point is projected with the same camera, so both sides of the test are in screen
      // pixels.
      return _screenRect.Contains(LevelCamera.Instance.Camera.WorldToScreenPoint(point));
    }

    public bool ContainsScreenPoint(Vector2 point) {
      UpdateScreenRect();
      return _screenRect.Contains(point);
    }

    public virtual void OnItemPreviewBegin(GridMinigameItem item, Vector3 position) {
      Log("Previewing:".Colored(MoreColors.GreenYellow) + " BEGIN".Colored(MoreColors.GreenYellow), item);
    }

    public virtual void OnItemPreviewing(GridMinigameItem item, Vector3 position) {
      Log("Previewing:".Colored(MoreColors.GreenYellow) + " STAY".Colored(MoreColors.DimGray), item);
    }

    public virtual void OnItemPreviewEnd(GridMinigameItem item, Vector3 position) {
      Log("Previewing:".Colored(MoreColors.GreenYellow) + " END".Colored(MoreColors.OrangeRed), item);
    }

    public virtual bool CanItemBeAdded(GridMinigameItem item, Vector3 position) {
      Log("Item: ".Colored(MoreColors.DodgerBlue) + "CAN ADD?".Colored(Color.yellow), item);
      return false;
    }

    public virtual void AddItem(GridMinigameItem item, Vector3 position) {
      Log("Item: ".Colored(MoreColors.DodgerBlue) + "ADD".Colored(Color.green), item);
    }

    public virtual void RemoveItem(GridMinigameItem item) {
      Log("Item: ".Colored(MoreColors.DodgerBlue) + "REMOVE".Colored(Color.red), item);
    }

    private void Log(string v, GridMinigameItem item) {
    }

    private List<int> _touches = new();

    private static List<AbstractGridMinigameGrid> _grids = new();
  }
}
