/*
 * One picture in the gallery. It starts with its image and people transparent, its plaque inactive
 * and its button's collider off, so it cannot be pressed until the owner calls EnableCollider. The
 * first press disables the collider again and raises OnCompleteEvent at once. It then fades the
 * image in, pops the plaque in with an elastic scale, and fades the people in if there are any.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Levels.End
{
	public class EndLevelPanelArtShowFrame : AbstractMonoBehaviour
	{
		public System.Action OnCompleteEvent;

		/// <summary>
		/// Reads the component cached in Start, so it is unset before Start runs.
		/// </summary>
		public CameraRegion CameraRegion
		{
			get { return _cameraRegionComponent.region; }
		}
		
		[SerializeField] private UISimpleButton _button;
		
		[SerializeField] private SpriteRenderer _image;
		[SerializeField] private SpriteRenderer _plaque;

		[SerializeField] private SpriteRenderer[] _people;
		
		private CameraRegionComponent _cameraRegionComponent;

		/// <summary>
		/// Guards against repeat presses; a frame completes only once.
		/// </summary>
		private bool _hasPressed;

		private Collider2D _collider;
		
		protected override void Start()
		{
			base.Start();
			
			_button.OnClickEvent += OnButtonPressed;

			SetImageAlpha(0);
			_plaque.gameObject.SetActive(false);
			
			if (_people != null)
			{
				SetForegroundAlpha(0);
			}

			_cameraRegionComponent = GetComponent<CameraRegionComponent>();

			_collider = _button.GetComponent<Collider2D>();
			// Kept off so only the frame the owning panel targets can be pressed.
			_collider.enabled = false;
		}

		public void EnableCollider()
		{
			_collider.enabled = true;
		}
		
		private void SetImageAlpha(float alpha)
		{
			_image.color = _image.color.ToAlpha(alpha);
		}

		private void SetForegroundAlpha(float alpha)
		{
			foreach (var person in _people)
			{
				person.color = person.color.ToAlpha(alpha);
			}
		}

		private void SetPlaqueAlpha(float alpha)
		{
			_plaque.color = _plaque.color.ToAlpha(alpha);
		}

		private void PumpPlaque()
		{
			_plaque.gameObject.SetActive(true);
			// Scales from 0.85 to full size over 1.1s with an elastic overshoot.
			Easing.TweenScale(_plaque.transform, Vector3.one * 0.85f, Vector3.one, 1.1f, Easing.Type.ElasticOut);
		}

		private void OnButtonPressed()
		{
			if (_hasPressed) return;
			_hasPressed = true;
			
			StartCoroutine(coroutine_FadeIn());

			_collider.enabled = false;
		}

		private IEnumerator coroutine_FadeIn()
		{
			// Raised before the animation, so the owner moves on while this frame is still
			// revealing.
			if (OnCompleteEvent != null) OnCompleteEvent();
			
			// Not yielded, so the image fade runs during the 0.3s wait and the plaque pops
			// mid-fade.
			Easing.TweenValue(0, 1, 0.5f, Easing.Type.QuadIn, SetImageAlpha);
			
			yield return WaitForSeconds(0.3f);
			
			PumpPlaque();
			
			// Same null check as Start; without people, the coroutine ends after the plaque pop.
			if (_people != null)
			{
				yield return Easing.TweenValue(0, 1, 0.5f, Easing.Type.QuadIn, SetForegroundAlpha);
			}
		}
	}
}
