/*
 * Shows one addition problem as three text fields and slides it into place. Setup fills in random
 * terms and caches the CanvasGroup that coroutine_FadeIn writes alpha to, so Setup must run first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Levels.Memories
{
    public class MemoriesLevelMathListItem : AbstractMonoBehaviour
    {
        private const string FIRST_TERM_SUFFIX = " +";
        private const string SOLUTION_PREFIX = "= ";

        [SerializeField]
        private Text _firstTerm;

        [SerializeField]
        private Text _secondTerm;

        [SerializeField]
        private Text _solution;

        public CanvasGroup CanvasGroup { get; private set; }

        public void Setup()
        {
            GenerateQuestion();
            CanvasGroup = GetComponent<CanvasGroup>();
        }

        private void GenerateQuestion()
        {
            int a, b;

            // Random.Range with ints excludes its maximum, so one branch gives a from 10 to 18 and
            // b from 2 to 8, and the other gives a from 2 to 8 and b from 6 to 15; for a 12 and b
            // 5 the fields read "12 +", "5" and "= 17".
            if (Random.value > 0.5f)
            {
                a = Random.Range(10, 19);
                b = Random.Range(2, 9);
            }
            else
            {
                a = Random.Range(2, 9);
                b = Random.Range(6, 16);
            }

            int s = a + b;

            _firstTerm.text = a + FIRST_TERM_SUFFIX;
            _secondTerm.text = b.ToString();
            _solution.text = SOLUTION_PREFIX + s;
        }

        public IEnumerator coroutine_FadeIn(float distance, float time)
        {
            // Moves the item from distance below its current local position back up to that
            // position; each step's callback value is written to alpha, and alpha is set to 1 when
            // the tween ends.
            yield return Easing.TweenLocalPosition(transform, transform.localPosition + Vector3.down * distance, transform.localPosition, time, Easing.Type.Linear,
			   value => CanvasGroup.alpha = value,
			() => CanvasGroup.alpha = 1f );
        }
    }
}
