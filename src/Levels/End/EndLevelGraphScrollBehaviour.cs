/*
 * Grows each graph sprite with the scroll value, staggering the graphs so that each one fills over
 * its own slice of the 0–1 range. Start records each sprite's full height and base y, and OnScroll
 * scales from those stored values.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Levels.End {
    public class EndLevelGraphScrollBehaviour : AbstractEndLevelScrollBehaviour {
        [SerializeField]
        private SpriteRenderer[] _graphs;

        private float[] _sizes;
        private float[] _positions;

        protected override void Start() {
            base.Start();

            _sizes = _graphs.Select((SpriteRenderer graph) => {
                return graph.size.y;
            }).ToArray();

            _positions = _graphs.Select((SpriteRenderer graph) => {
                return graph.transform.localPosition.y;
            }).ToArray();
        }

        protected override void OnScroll(float t) {
            base.OnScroll(t);

            for (int i = 0; i < _graphs.Length; ++i) {
                SpriteRenderer g = _graphs[i];
                float size = _sizes[i];
                float pos = _positions[i];

                // Each slice starts 0.3 early so neighbouring graphs overlap. With 4 graphs, graph
                // 1 fills between 0 and 0.5, and graph 2 between 0.2 and 0.75.
                float low = Mathf.Max(((float)i) / _graphs.Length - 0.3f, 0.0f);
                float high = Mathf.Min(((float)(i + 1)) / _graphs.Length, 1.0f);
                float graphT = Mathf.InverseLerp(low, high, t);
                graphT = Easing.Ease(Easing.Type.QuadOut, 0.0f, 1.0f, graphT);
                g.size = new Vector2(g.size.x, size * graphT);
                // As graphT goes 0 to 1, y moves from pos − size/2 to pos, which holds the lower
                // edge in place for a centre-pivoted sprite.
                g.transform.SetLocalPosition(y: pos - size * 0.5f + graphT * size * 0.5f);
            }
        }
    }
}
