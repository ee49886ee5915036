/*
 * Shows and hides a sprite hint. Show enables it, fades alpha from its current value to 1, and
 * slides it in from a small offset against _direction over 2 s. Hide fades alpha to 0 over 1.5 s,
 * then disables the renderer. Alpha is tracked so a new fade starts where an interrupted one
 * stopped. Stored coroutine handles let each call stop the matching running tween first.
 */
using System.Collections;
using UnityEngine;

public class TipArrow : AbstractMonoBehaviour
{
	private const float OFFSET = 0.02f;
	[SerializeField]
	private Vector3 _direction;

	private SpriteRenderer _sprite;

	private IEnumerator _fadeCoroutine;
	private IEnumerator _moveCoroutine;

	private float _currentAlpha;

	/// <summary>
	/// World position captured in Awake; every slide ends here.
	/// </summary>
	private Vector3 _position;
	private Vector3 _offset;

	protected override void Awake()
	{
		base.Awake();

		_sprite = GetComponent<SpriteRenderer>();
		_sprite.enabled = false;
		_position = transform.position;
	}

	public void Show()
	{
		_sprite.enabled = true;

		if (_moveCoroutine != null)
			StopCoroutine(_moveCoroutine);

		if (_fadeCoroutine != null)
			StopCoroutine(_fadeCoroutine);

		_fadeCoroutine =
			Easing.tweenValue_cr(_currentAlpha, 1, 2, Easing.Type.QuadOut, SetAlpha);

		_moveCoroutine =
			Easing.tweenValue_cr(0, 1, 2, Easing.Type.QuadOut, SetPosition);

		StartCoroutine(_fadeCoroutine);
		StartCoroutine(_moveCoroutine);
	}

	public void Hide()
	{
		if (_fadeCoroutine != null)
			StopCoroutine(_fadeCoroutine);

		_fadeCoroutine =
			Easing.tweenValue_cr(_currentAlpha, 0, 1.5f, Easing.Type.QuadOut, SetAlpha,
				() => { _sprite.enabled = false; });

		StartCoroutine(_fadeCoroutine);
	}

	private void SetAlpha(float alpha)
	{
		_sprite.color = new Color(_sprite.color.r, _sprite.color.g, _sprite.color.b, alpha);
		_currentAlpha = alpha;
	}

	private void SetPosition(float t)
	{
		// At t = 0 the sprite sits 0.02 times _direction back from the rest point: direction
		// (1,0,0) starts it 0.02 to the left.
		_sprite.transform.position = Vector3.Lerp(_position - _direction * OFFSET, _position, t);
	}
}
