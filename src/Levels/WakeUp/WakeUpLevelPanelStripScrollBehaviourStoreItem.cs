/*
 * Scales store items up one after another as the strip scrolls, and plays a sound when the scroll
 * enters a new item's slot.
 */
using UnityEngine;
using FMODUnity;
using System.Linq;

namespace Levels.WakeUp
{
  public class WakeUpLevelPanelStripScrollBehaviourStoreItem : AbstractWakeUpLevelPanelStripScrollBehaviour
  {
    #region CONSTANTS

    private const float TIME = 0.2f;
    private const Easing.Type EASE = Easing.Type.QuadOut;

    #endregion

    #region SERIALIZABLE PROPERTIES

    [SerializeField]
    private Transform[] _items;

    [SerializeField]
    private StudioEventEmitter _sfx;

    #endregion

    #region PRIVATE PROPERTIES

    private float _currentScrollIndex;
    private float _threshold;

    #endregion

    #region OVERRIDE METHODS

    protected override void OnScroll(float t)
    {
      base.OnScroll(t);

      for (int i = 0; i < _items.Length; i++)
      {
        var item = _items[i];

        // Each item grows within its own 1/n slice, inset by 0.01 at both ends; e.g. with 4 items,
        // item 1 scales over 0.26 to 0.49.
        var start = Mathf.Max((((float) i) / _items.Length) + 0.01f, 0f);
        var end = Mathf.Min((((float) (i + 1)) / _items.Length) - 0.01f, 1f);

        var normalizedT = Mathf.InverseLerp(start, end, t);
        normalizedT = Easing.Ease(Easing.Type.QuadOut, 0f, 1f, normalizedT);

        item.transform.localScale = Vector3.one * normalizedT;
      }

      // With 4 items, moving from t 0.3 to 0.5 gives a value of 0.25, above the stored 0, so the
      // sound plays and 0.5 is stored. The next frame stores 0.25 again, so the sound does not
      // repeat until the next slot.
      var value = (Mathf.Floor(t * _items.Length) - 1f) / _items.Length;
      _threshold = value;
      
      if (value > _currentScrollIndex)
      {
        _sfx.Play();
        _currentScrollIndex = (Mathf.Floor(t * _items.Length) / _items.Length);
      }
      else
      {
        _currentScrollIndex = value;
      }
    }

    #endregion
  }
}
