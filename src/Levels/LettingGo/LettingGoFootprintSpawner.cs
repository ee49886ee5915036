/*
 * Makes copies of hidden template footprints inside a separate container next to this object. Each
 * new copy gets a vertical offset whose sign alternates from one copy to the next. While IsMoving
 * is true, every frame slides each footprint along local x and destroys any that pass
 * CUTOFF_DISTANCE.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Levels.LettingGo 
{
    public class LettingGoFootprintSpawner : AbstractMonoBehaviour
    {
        /// <summary>
        /// Local x beyond which a sliding footprint is destroyed and dropped from the list.
        /// </summary>
        private const float CUTOFF_DISTANCE = 3f;

        /// <summary>
        /// Set from outside each frame; while false, spawned footprints stay where they are.
        /// </summary>
        public bool IsMoving { get; set; }

        [SerializeField]
        private float _speed = 0.1f;
        [SerializeField]
        private float _yOffset = 0.01f;

        [SerializeField]
        private Transform[] _footprintTemplates;

        private float _currentYOffset;
        private Transform _parent;
        private List<Transform> _footprints;

        protected override void Awake()
        {
            base.Awake();
            _footprints = new List<Transform>();
            // The container is a sibling of this object, with local values kept, so footprints do
            // not follow the spawner's own transform.
            _parent = new GameObject("[FOOTPRINT CONTAINER]").transform;
            _parent.SetParent(transform.parent, false);

            foreach(var footprint in _footprintTemplates)
            {
                // Templates are deactivated so that only the spawned copies are seen; each copy is
                // switched on in SpawnFootprint.
                footprint.gameObject.SetActive(false);
            }

            // Starts negative so the first copy sits below its template. With _yOffset 0.01, the
            // offsets run -0.01, +0.01, -0.01 and so on.
            _currentYOffset = -_yOffset;
        }

        protected override void Update()
        {
            base.Update();

            if(!IsMoving)
            {
                return;
            }

            // Walks backwards so that RemoveAt does not shift entries that have not been visited
            // yet.
            for(int i = _footprints.Count - 1; i >= 0; i--)
            {
                var footprint = _footprints[i];
                // Moves right at _speed units per second. At the default 0.1, a footprint starting
                // at x 0 passes the cutoff of 3 after 30 seconds of movement.
                footprint.SetLocalPosition(footprint.transform.localPosition.x + Time.deltaTime * _speed, null, null);

                if(footprint.transform.localPosition.x > CUTOFF_DISTANCE)
                {
                    Destroy(footprint.gameObject);
                    _footprints.RemoveAt(i);
                }
            }
        }

        public void SpawnFootprint()
        {
            // A template is picked at random and cloned into the container.
            var footprint = Instantiate(_footprintTemplates.PickRandom(), _parent);
            footprint.gameObject.SetActive(true);

            footprint.SetLocalPosition(null, footprint.transform.localPosition.y + _currentYOffset, null);

            _footprints.Add(footprint);
            // Flips the sign so the next footprint lands on the other side.
            _currentYOffset *= -1;
        }
    }
}
