/*
 * Base for timeline pieces that expose a serialized age and a frame CanvasGroup; subclasses
 * implement Set to draw themselves at a progress and fade value.
 */
using UnityEngine;

namespace Levels.Memories
{
    public abstract class AbstractMemoriesLevelTimelineBehaviour : AbstractMonoBehaviour
    {
        [SerializeField] private int _age;
        [SerializeField] private CanvasGroup _frame;

        public int Age { get { return _age; } }

        public CanvasGroup CanvasGroup { get { return _frame; } }

        public abstract void Set(float t, float fade);
    }
}
