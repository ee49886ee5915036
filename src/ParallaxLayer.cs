/*
 * Moves an object toward the camera's position by a fixed fraction each frame to fake depth. Its
 * own starting depth (z) is always kept.
 */
using UnityEngine;

public class ParallaxLayer : AbstractMonoBehaviour {

	// ################################################## VARIABLE(s) #################################################

	[SerializeField, TooltipAttribute("How much influence will the Camera position have on this object's position calculation.\r\n\r\n0 = no influence\r\n\r\n1 = object will match camera's position (object is VERY distant)\r\n\r\nGREATER THAN 0 = object is more distant from camera than Z\r\n\r\nLESS THAN 0 = object is closer to camera than Z (will be inversely influence by camera position)")]
	private float _cameraInfluence = 0.5f;

	/// <summary>
	/// Optional; when left empty the main camera is followed.
	/// </summary>
	[Space(10f)]
	[SerializeField]
	private Camera _camera;

	// ############################################## PRIVATE VARIABLE(s) ##############################################

	private Vector3 _startPosition;

	// ################################################## PROPERTIE(s) ##################################################

	private Camera CurrentCamera { 
		get {
			return (_camera != null) ? _camera : Camera.main; 
		}
	}

	// ######################################## PRIVATE/PROTECTED METHOD(s) ########################################

	protected override void Awake () {
		base.Awake();

		_startPosition = transform.position;
	}

	protected override void Update () {
		// The position is updated in both Update and LateUpdate, so camera moves made in either
		// phase are caught in the same frame.
		base.Update();
		UpdatePosition();
	}

	protected override void LateUpdate () {
		base.LateUpdate();
		UpdatePosition();
	}

	private void UpdatePosition() {
		// The unclamped lerp lets the influence go outside 0 to 1. With start x 10 and camera x
		// 20, an influence of 0.5 gives 15 and −0.5 gives 5, moving against the camera.
		Vector3 newPosition = Vector3.LerpUnclamped(_startPosition, CurrentCamera.transform.position, _cameraInfluence);
		newPosition.z = _startPosition.z; // Important if an a camera is passed and it's in the way of the object
		transform.position = newPosition;
	}

}
