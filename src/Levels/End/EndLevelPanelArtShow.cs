/*
 * Runs a gallery walk. Once the content node starts, the camera button fades in. The first press
 * flashes the screen white, moves the camera to the first frame's region, and then lets Update
 * steer the camera's x toward the current frame through _cameraMove. Each frame's completion event
 * advances _currentFrameIndex, retargets the camera and unlocks that frame's collider. After the
 * last frame, the camera zooms out to _zoomDistance over ten seconds, and the end button appears;
 * clicking it raises OnPanelComplete.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Levels.End
{
	[RequireComponent(typeof(ContentNode))]
	public class EndLevelPanelArtShow : AbstractMonoBehaviour
	{
		/// <summary>
		/// Frames are visited in array order, starting at index 0.
		/// </summary>
		[SerializeField] private EndLevelPanelArtShowFrame[] _frames;
		[SerializeField] private ArrivalBehaviour            _cameraMove;

		[SerializeField] private UISimpleButton _cameraButton;

		[SerializeField] private NavButton _endButton;
		
		[SerializeField] private float _zoomDistance;
		
		[Header("Audio")]
		[SerializeField] private FMODUnity.StudioEventEmitter _sfxCamera;
		
		private ContentNode _contentNode;
		/// <summary>
		/// Index of the frame the camera is aimed at; reaching _frames.Length starts the end
		/// animation instead.
		/// </summary>
		private int _currentFrameIndex;
		
		/// <summary>
		/// World x of the current frame's region, fed to _cameraMove on every Update while
		/// _enabled.
		/// </summary>
		private float _targetPosition;
		/// <summary>
		/// True from the end of the flash until the zoom-out finishes; only then does Update move
		/// the camera.
		/// </summary>
		private bool _enabled;
		/// <summary>
		/// Makes the camera button single-use, so the flash coroutine cannot start twice.
		/// </summary>
		private bool _photoTaken;

		public System.Action OnPanelComplete;
		
		protected override void Start()
		{
			base.Start();
			
			foreach (var frame in _frames)
			{
				frame.OnCompleteEvent += OnFrameComplete;
			}

			_contentNode = GetComponent<ContentNode>();
			_contentNode.OnStartEvent += OnContentNodeStart;
			
			_cameraButton.OnClickEvent += OnPhotoButtonClick;
			_endButton.OnClickEvent    += OnEndButtonClick;
			
			// Hidden with zero duration so OnContentNodeStart can fade it in from nothing.
			_cameraButton.GetComponent<UnityEngine.UI.Image>().CrossFadeAlpha(0, 0, true);
			_endButton.SetStateImmediate(NavButtonState.Hidden);
		}

		protected override void Update()
		{
			base.Update();

			if (!_enabled) return;
			// Local position is replaced each frame, so any other camera movement is overwritten
			// while _enabled is true.
			LevelCamera.Instance.transform.SetLocalPosition(_cameraMove.UpdatePosition(_targetPosition));
		}

		private void OnContentNodeStart()
		{
			_cameraButton.GetComponent<UnityEngine.UI.Image>().CrossFadeAlpha(1, 1, true);
		}

		private void OnFrameComplete()
		{
			// With 3 frames, completions raise the index to 1, then 2, then 3; since 3 >= 3, the
			// third completion ends the show.
			_currentFrameIndex++;
			if (_currentFrameIndex >= _frames.Length)
			{
				StartCoroutine(coroutine_EndAnimation());
				return;
			}
			
			SetFrame(_currentFrameIndex);
		}

		private void OnPhotoButtonClick()
		{
			if (_photoTaken) return;
			_photoTaken = true;
			StartCoroutine(coroutine_CameraFlash());
			_sfxCamera.Play();
		}

		private void OnEndButtonClick()
		{
			if (OnPanelComplete != null) OnPanelComplete();
		}

		private void SetFrame(int index)
		{
			// Only x is used, so the camera follows frames horizontally.
			_targetPosition = _frames[index].CameraRegion.Position.x;
			_frames[index].EnableCollider();
		}
		
		private IEnumerator coroutine_CameraFlash()
		{
			_cameraButton.GetComponent<UnityEngine.UI.Image>().CrossFadeAlpha(0, 1, true);

			// Call flash
			LevelUI.Instance.SetFaderColor(Color.white);
			
			// Fades to white in 0.2s, then back out over 2s.
			yield return Easing.TweenValue(0, 1, 0.2f, Easing.Type.Linear, LevelUI.Instance.SetFaderAlpha);
			yield return Easing.TweenValue(1, 0, 2.0f, Easing.Type.Linear, LevelUI.Instance.SetFaderAlpha);

			// Captured after the flash so the lerp starts from wherever the camera is then.
			var start = LevelCamera.Instance.CurrentRegion;
			var end   = _frames[0].CameraRegion;
			
			yield return Easing.TweenValue(0, 1, 2.0f, Easing.Type.SineInOut,
				delegate(float t)
				{
					LevelCamera.Instance.Lerp(start, end, t);
				});

			// Following is turned on only after the 2s lerp, so it does not fight the lerp.
			_enabled = true;
			// Seeds _cameraMove with the camera's current x so following starts in place instead
			// of jumping.
			_cameraMove.Override(LevelCamera.Instance.transform.position.x);
			// The index is still 0 here, because frame colliders stay disabled until SetFrame
			// unlocks one.
			SetFrame(_currentFrameIndex);
		}

		private IEnumerator coroutine_EndAnimation()
		{
			// Zoom out
			var start = LevelCamera.Instance.DistanceZoom;
			var end   = _zoomDistance;
			
			yield return Easing.TweenValue(0, 1, 10f, Easing.Type.SineInOut, 
				delegate(float t)
				{
					LevelCamera.Instance.DistanceZoom = Mathf.Lerp(start, end, t);
				});
			
			_endButton.SetState(NavButtonState.Visible);
			
			// Turned off only after the 10s zoom, so the camera keeps following until then.
			_enabled = false;
		}
	}
}
