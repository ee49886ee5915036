/*
 * Moves one scalar position toward a target on each call, changing velocity by at most a fixed
 * step per call up to a maximum speed, and slowing in proportion to distance inside a radius.
 * Position and velocity persist between calls, and Override can set either directly.
 */
using UnityEngine;

[System.Serializable]
public class ArrivalBehaviour
{
	[SerializeField]
	private float _acceleration = 0.1f;
	[SerializeField]
	private float _maxVelocity = 1f;
	[SerializeField]
	private float _slowingRadius = 0.1f;

	public float SpeedParameter =>
		_velocity / _maxVelocity;

	private float _velocity;
	private float _currentPosition;

	public float UpdatePosition(float targetPosition)
	{
		float acceleration = _acceleration;
		float distanceToTarget = targetPosition - _currentPosition;
		float distanceAbs = Mathf.Abs(distanceToTarget);

		if (distanceAbs < _slowingRadius)
		{
			// Inside the radius the wanted speed falls linearly: max 1, radius 0.1 and distance
			// 0.05 give 0.5. The step cap becomes 1 so the speed can drop quickly.
			distanceToTarget = _maxVelocity * (distanceAbs / _slowingRadius);
			acceleration = 1f;
		}
		else
		{
			distanceToTarget = _maxVelocity;
		}

		if (targetPosition < _currentPosition)
		{
			distanceToTarget *= -1f;
		}

		float velocity = distanceToTarget - _velocity;

		velocity = Mathf.Clamp(velocity, -acceleration, acceleration);
		_velocity = Mathf.Clamp(_velocity + velocity, -_maxVelocity, _maxVelocity);
		_currentPosition += _velocity * Time.deltaTime;

		return _currentPosition;
	}

	public void Override(float? position, float? velocity = null)
	{
		if (position != null)
		{
			_currentPosition = position.Value;
		}

		if (velocity != null)
		{
			_velocity = velocity.Value;
		}
	}
}
