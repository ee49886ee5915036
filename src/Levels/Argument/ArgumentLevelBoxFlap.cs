/*
 * Keeps a flap's two faces layered correctly as it turns about its local y axis, with a filter
 * sprite fixed between them at sorting order 100.
 */
using UnityEngine;

namespace Levels.Argument
{
    public class ArgumentLevelBoxFlap : AbstractMonoBehaviour
    {
        [SerializeField] private SpriteRenderer _front = null;
        [SerializeField] private SpriteRenderer _back = null;
        [SerializeField] private SpriteRenderer _filter = null;

        [SerializeField] private float _debugRotation = 0f;

        protected override void Start()
        {
            base.Start();

            _filter.sortingOrder = 100;
        }

        protected override void Update()
        {
            base.Update();

            _debugRotation = transform.localRotation.eulerAngles.y;

            // Between 90 and 270 degrees, with both bounds excluded, the front is drawn over the
            // filter and the back under it. For example, 120 degrees gives the front 200 and the
            // back 0, while 30 degrees gives the reverse.
            if((transform.localRotation.eulerAngles.y > 90 && transform.localRotation.eulerAngles.y <= 180) ||
                (transform.localRotation.eulerAngles.y >= 180 && transform.localRotation.eulerAngles.y < 270))
            {
                _front.sortingOrder = 200;
                _back.sortingOrder = 0;
            }
            else
            {
                _front.sortingOrder = 0;
                _back.sortingOrder = 200;
            }
        }
    }
}
