/*
 * Grows a set of sprite bars upward in turn as the strip scrolls, using the heights and positions
 * recorded in Start.
 */
using System.Linq;
using Rewired.Utils;

using UnityEngine;

namespace Levels.WakeUp
{
  public class WakeUpLevelPanelStripScrollBehaviourGraph : AbstractWakeUpLevelPanelStripScrollBehaviour
  {
    [SerializeField]
    private SpriteRenderer[] _graphs;
    
    [SerializeField]
    private ContentScroller _contentScroller;

    private float[] _sizes;
    private float[] _positions;

    protected override void Start()
    {
      base.Start();

      _sizes = _graphs.Select((graph) => graph.size.y).ToArray();
      _positions = _graphs.Select((graph) => graph.transform.localPosition.y).ToArray();
    }

    protected override void OnScroll(float t)
    {
      base.OnScroll(t);

      // Scroll values past 1 leave the bars as they are.
      if (_contentScroller.ScrollValue > 1f)
      {
        return;
      }
      
      for (int i = 0; i < _graphs.Length; i++)
      {
        var graph = _graphs[i];
        var size = _sizes[i];
        var position = _positions[i];

        // The windows overlap: bar i grows over [i/n − 0.3, (i+1)/n], clamped to [0, 1]; e.g. with
        // 4 bars, bar 2 grows between scroll 0.2 and 0.75.
        var start = Mathf.Max((((float) i) / _graphs.Length) - 0.3f, 0f);
        var end = Mathf.Min((((float) (i + 1)) / _graphs.Length), 1f);

        var normalizedT = Mathf.InverseLerp(start, end, t);
        normalizedT = Easing.Ease(Easing.Type.QuadOut, 0f, 1f, normalizedT);

        graph.size = new Vector2(graph.size.x, size * normalizedT);
        // Shifting by half the missing height keeps the bar's bottom edge where it started, so the
        // bar grows upward.
        graph.transform.SetLocalPosition(y: position - (size * 0.5f) + (normalizedT * size * 0.5f));
      }
    }
  }
}
