/*
 * Points the level camera at one serialized region when the scene starts.
 */
using UnityEngine;

public class DebugScene : AbstractMonoBehaviour
{
	[SerializeField] private LevelCamera _camera;

	[SerializeField] private CameraRegionComponent _cameraRegion;

	protected override void Start()
	{
		base.Start();
		_camera.Set(_cameraRegion.region);
	}
}
