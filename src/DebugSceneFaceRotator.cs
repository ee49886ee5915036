/*
 * Makes an object drift around its starting local pose using Perlin noise sampled along time, with
 * random seeds per axis for position and for rotation. A pointer click sets a click influence to
 * 1, and Update passes it through MathUtils.FrameLerp every frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DebugSceneFaceRotator : AbstractMonoBehaviour, IPointerClickHandler
{
	#region Fields

	private float ModifiedClickInfluence => Easing.Ease(Easing.Type.SineIn, 0, 1, _clickInfluence);

	private Vector3 _position;
	private Quaternion _rotation;
	private Vector3 _positionSeeds;
	private Vector3 _rotationSeeds;
	private float _clickInfluence;

	#endregion

	#region Methods

	protected override void Start()
	{
		base.Start();

		_position = transform.localPosition;
		_rotation = transform.localRotation;

		// Large random offsets give each axis, and each instance, its own path through the noise.
		_positionSeeds = new Vector3(
			Random.Range(-1000f, 1000f),
			Random.Range(-1000f, 1000f),
			Random.Range(-1000f, 1000f));

		_rotationSeeds = new Vector3(
			Random.Range(-1000f, 1000f),
			Random.Range(-1000f, 1000f),
			Random.Range(-1000f, 1000f));
	}

	protected override void Update()
	{
		base.Update();

		transform.localPosition = _position + GetRandom(_positionSeeds, 0.2f);
		transform.localRotation = _rotation * Quaternion.Euler(GetRandom(_rotationSeeds, 10));

		_clickInfluence = MathUtils.FrameLerp(_clickInfluence, 0.5f, false);
	}

	/// <summary>
	/// Samples noise on the diagonal at seed plus time and maps it into -range..range. Callers pass
	/// ±0.2 units of position and ±10 degrees of rotation.
	/// </summary>
	private Vector3 GetRandom(Vector3 seeds, float range)
	{
		var t = Time.time;

		return new Vector3
		{
			x = Mathf.Lerp(-range, range, Mathf.PerlinNoise(seeds.x + t, seeds.x + t)),
			y = Mathf.Lerp(-range, range, Mathf.PerlinNoise(seeds.y + t, seeds.y + t)),
			z = Mathf.Lerp(-range, range, Mathf.PerlinNoise(seeds.z + t, seeds.z + t))
		};
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		_clickInfluence = 1;
	}

	#endregion
}
