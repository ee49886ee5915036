/*
 * Stores the two poses of the polaroid picture. The rest pose is this object's own position and
 * rotation, and the start pose is the _startPosition transform. It also holds uniform start and
 * end scales plus the show animation's delay, time and ease. In the editor, it draws both poses as
 * wire squares when selected.
 */
using UnityEngine;

namespace Puzzles.Polaroid
{
    public class PolaroidPuzzleImageExpandedDimensions : AbstractMonoBehaviour
    {
        [Header("Start")]
        [SerializeField]
        private float _startScale = 1f;
        [SerializeField]
        private Transform _startPosition;
        
        [Header("End")]
        [SerializeField]
        private float _endScale = 1f;
        
        [Header("Animation")]
        [SerializeField]
        private float _showAnimationDelay = 1f;
        [SerializeField]
        private float _showAnimationTime = 1f;
        [SerializeField]
        private Easing.Type _showAnimationEase = Easing.Type.QuadOut;

        public float ShowAnimationTime => _showAnimationTime;
        public float ShowAnimationDelay => _showAnimationDelay;
        public Easing.Type ShowAnimationEase => _showAnimationEase;
        
        /// <summary>
        /// _startPosition must be assigned or created by Validate, or the start getters fail.
        /// </summary>
        public Vector3 StartPosition => _startPosition.position;
        public float StartScale => _startScale;
        public Vector3 EndPosition => transform.position;
        public float EndScale => _endScale;

        public Quaternion StartRotation => _startPosition.rotation;
        public Quaternion EndRotation => transform.rotation;

        protected virtual void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawLine(transform.position, _startPosition.position);
            
            // The gizmo matrix is saved and restored so the squares drawn in each transform's
            // local space do not affect later gizmos.
            var matrix = Gizmos.matrix;
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawWireCube(Vector3.zero, new Vector3(_endScale, _endScale, 0));

            Gizmos.matrix = _startPosition.localToWorldMatrix;
			Gizmos.color = Color.yellow;
            Gizmos.DrawWireCube(Vector3.zero, new Vector3(_startScale, _startScale, 0));
            
            Gizmos.matrix = matrix;
        }

        /// <summary>
        /// Creates a child called StartPosition if none is linked. Because it is parented with
        /// worldPositionStays false, it sits exactly on this transform, so start and end coincide
        /// until it is moved.
        /// </summary>
        public void Validate()
        {
            if (_startPosition == null)
            {
                var start = new GameObject("StartPosition");
                start.transform.SetParent(transform, false);
                _startPosition = start.transform;
            }
        }
    }
}
