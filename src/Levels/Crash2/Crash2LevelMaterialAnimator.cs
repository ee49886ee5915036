/*
 * Cycles one material slot of a renderer through a texture list at a fixed frame rate, restarting
 * the loop each time the component is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Levels.Crash2
{
	public class Crash2LevelMaterialAnimator : AbstractMonoBehaviour
	{
		[SerializeField] private float _framesPerSecond = 6f;
		[SerializeField] private Texture[] _textures = null;
		[SerializeField] private Renderer _renderer = null;
		[SerializeField] private int _materialSlot = 0;

		private int _currentFrame = 0;
		private float _frametime = 0f;
		private Material _material = null;
		private Coroutine _animateCoroutine = null;

		protected override void OnEnable()
		{
			base.OnEnable();

			// Stopping any earlier coroutine keeps re-enabling from running two loops at once.
			if (_animateCoroutine != null)
			{
				StopCoroutine(_animateCoroutine);
				_animateCoroutine = null;
			}

			// A rate of 0 or below disables the animation. At 6 fps each frame lasts about 0.167
			// s.
			if (_framesPerSecond > 0f)
			{
				_frametime = 1f / _framesPerSecond;
				// renderer.materials returns per-renderer instances, so the texture swaps affect
				// only this renderer.
				_material = _renderer.materials[_materialSlot];
				_animateCoroutine = StartCoroutine(coroutine_Animate());
			}
		}

		private System.Collections.IEnumerator coroutine_Animate()
		{
			while (true)
			{
				yield return new WaitForSeconds(_frametime);

				// Wraps around: with four textures the frames go 1, 2, 3, 0. The index is not
				// reset, so re-enabling resumes from the last frame.
				_currentFrame = (_currentFrame + 1) % _textures.Length;
				_material.mainTexture = _textures[_currentFrame];
			}
		}
	}
}
