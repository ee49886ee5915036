/*
 * Animates the content shown in a tuning puzzle each frame with four independent,
 * inspector-toggled motions: spin about z, texture pan, a vertical sine bob, and a mirrored
 * two-image pan. Several motions are also applied, mirrored, to an optional second renderer. Start
 * records the original local pose of both transforms, which Radial, DoublePan and ResetContent
 * read back. The spin and pan phases wrap at 1, while the radial phase keeps accumulating.
 */
using UnityEngine;

namespace Puzzles.Tuning
{
	public class TuningRenderContent : AbstractMonoBehaviour
	{
        /// <summary>
        /// Setting SpinValue or PanValue changes the phase that the next Spin or Pan step continues
        /// from.
        /// </summary>
        public float SpinValue { get { return _spinValue; } set { _spinValue = value; } }
		public float PanValue { get { return _panValue; } set { _panValue = value; } }
		/// <summary>
		/// Added on top of the pan phase, so it shifts the texture without altering the
		/// accumulator.
		/// </summary>
		public float PanOffset { get; set; }
	    /// <summary>
	    /// Set from outside as an amplitude; DoublePan overwrites it on every frame it runs.
	    /// </summary>
	    public float DoublePanValue { get; set; }

	    public Renderer Renderer { get { return _renderer; } }
	    [SerializeField]
	    private Renderer _renderer;
	    [SerializeField]
	    private Transform _renderCamera;

        [Header("Spin")]
	    public bool spin;
	    [Tooltip("Rotations per second")]
	    public float spinSpeed;

	    [Header("Pan")]
        public bool pan;
	    [Tooltip("Wraps per second")]
        public float panSpeed;

        [Header("Radial Movement")]
	    public bool radial;
	    [Tooltip("Rotations per second")]
        public float radialSpeed;
	    [Tooltip("Radius of circle")]
        public float radius;

	    [Header("Double image pan")]
        public bool doublePan;
        public bool doublePanUV;
	    [Tooltip("Wraps per second")]
	    public float doublePanSpeed;
        public Renderer secondRenderer;


		private float _spinValue;
        private float _panValue;
        private float _radialValue;

	    private Vector3 _originalPosition;
	    private Quaternion _originalRotation;

        private Vector3 _secondRendererOriginalPosition;
	    private Quaternion _secondRendererOriginalRotation;

        private float _doublePanTime;

		protected override void Start()
		{
            base.Start();
            _originalPosition = transform.localPosition;
            _originalRotation = transform.localRotation;

            if (secondRenderer != null)
	        {
		        _secondRendererOriginalPosition = secondRenderer.transform.localPosition;
		        _secondRendererOriginalRotation = secondRenderer.transform.localRotation;
	        }
        }

        protected override void Update()
	    {
	        base.Update();

            if (spin) Spin();

	        if (pan) Pan();

            if (radial) Radial();

            if (doublePan) DoublePan();
	    }

        private void Spin()
        {
            // spinSpeed 0.5 makes half a turn per second; a phase of 0.75 becomes 270 degrees.
            _spinValue += Time.deltaTime * spinSpeed;
            _spinValue %= 1;
            transform.SetEulerAngles(z: _spinValue * 360f);
            // The second renderer gets the same angle, not a mirrored one.
            if (secondRenderer != null) secondRenderer.transform.SetEulerAngles(z:_spinValue * 360f);
        }

        private void Pan()
        {
            _panValue += Time.deltaTime * panSpeed;
            _panValue %= 1;
            // Only the x offset moves; y is held at 0.
            _renderer.material.mainTextureOffset = new Vector2(_panValue + PanOffset, 0);
        }

        private void Radial()
        {
            // Mathf.Sin takes radians, so one full bob takes 2π / radialSpeed seconds; only y
            // changes, and the second renderer moves opposite.
            _radialValue += Time.deltaTime * radialSpeed;
            transform.SetLocalPosition(y: _originalPosition.y + radius * Mathf.Sin(_radialValue));
            if (secondRenderer != null) secondRenderer.transform.SetLocalPosition(y: _secondRendererOriginalPosition.y - radius * Mathf.Sin(_radialValue));

        }

        private void DoublePan()
        {
            _doublePanTime += Time.deltaTime * doublePanSpeed;
            // The stored value is replaced by its product with sin of the accumulated time; since
            // |sin| is at most 1 its magnitude never grows, and its sign flips as the phase
            // advances. Once it becomes exactly 0, the timer restarts.
            DoublePanValue = Mathf.Sin(_doublePanTime) * DoublePanValue;
            if (DoublePanValue == 0) _doublePanTime = 0;

            // secondRenderer is used here without a null check, so doublePan needs it assigned.
            if (doublePanUV)
            {
                // The two textures shift by equal and opposite amounts, scaled again by
                // doublePanSpeed.
                _renderer.material.mainTextureOffset = new Vector2(DoublePanValue * doublePanSpeed, 0);
                secondRenderer.material.mainTextureOffset = new Vector2(-DoublePanValue * doublePanSpeed, 0);
            }
            else
            {
                transform.SetLocalPosition(x: _originalPosition.x + DoublePanValue * doublePanSpeed);
                secondRenderer.transform.SetLocalPosition(x: _secondRendererOriginalPosition.x - DoublePanValue * doublePanSpeed);
            }
            
        }

        public void SetCamera()
        {
            // Moves the render camera to this content's world x and y.
            _renderCamera.transform.SetPosition(transform.position.x, transform.position.y);
        }
        

	    public void SetMaterial(Material material)
	    {
	        // Replaces the renderer's material; Pan, DoublePan and ResetContent then write offsets
	        // to this one.
	        _renderer.material = material;
	    }

        /// <summary>
        /// Restores the stored pose and zero texture offset but leaves the spin, pan and radial
        /// phases as they were, so motion resumes from its current phase on the next Update.
        /// </summary>
        public void ResetContent()
	    {
	        transform.localPosition = _originalPosition;
	        transform.localRotation = _originalRotation;
            _renderer.material.mainTextureOffset = Vector2.zero;

	        if (secondRenderer != null) secondRenderer.transform.localPosition = _secondRendererOriginalPosition;
	        if (secondRenderer != null) secondRenderer.transform.localRotation = _secondRendererOriginalRotation;

        }
	

    }
}
