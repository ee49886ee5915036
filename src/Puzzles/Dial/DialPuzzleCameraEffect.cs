/*
 * Image effect that blits the camera's output through a material; SetValue and SetTextureOffset
 * forward shader parameters, and Setup must run before the first render.
 */
using UnityEngine;

namespace Puzzles.Dial {
	public class DialPuzzleCameraEffect : AbstractMonoBehaviour {
		//Material
		private Material _material;

		public void Setup(Material material) { _material = material; }

		public void SetValue(string name, float value)
		{
			_material.SetFloat(name, value);
		}

		public void SetTextureOffset(string name, Vector2 value)
		{
			_material.SetTextureOffset(name, value);
		}

		protected void OnRenderImage(RenderTexture src, RenderTexture dest)
		{
			Graphics.Blit(src, dest, _material);
		}
	}
}
