// Stand-in for the Colorful image-effects package (namespace Colorful): effects hold their settings and pass the image through.
using UnityEngine;

namespace Colorful
{
	public abstract class BaseEffect : MonoBehaviour
	{
		public Shader Shader;
		Material _material;

		public Material Material
		{
			get
			{
				if (_material == null) _material = new Material(Shader);
				return _material;
			}
		}

		protected virtual void Start()
		{
			if (Shader == null) Shader = Shader.Find(GetShaderName());
		}

		protected abstract void OnRenderImage(RenderTexture source, RenderTexture destination);

		protected abstract string GetShaderName();
	}

	public class GaussianBlur : BaseEffect
	{
		public int Passes = 1;
		public float Downscaling = 1f;
		public float Amount = 1f;

		/// <summary>
		/// Passes, Downscaling and Amount go unused and the image is copied as it is, where the
		/// package's effect blurs it.
		/// </summary>
		protected override void OnRenderImage(RenderTexture source, RenderTexture destination) => Graphics.Blit(source, destination);

		protected override string GetShaderName() => "Hidden/Colorful/Gaussian Blur";
	}

	public class GrainyBlur : BaseEffect
	{
		public float Radius = 32f;

		protected override void OnRenderImage(RenderTexture source, RenderTexture destination) => Graphics.Blit(source, destination);

		protected override string GetShaderName() => "Hidden/Colorful/Grainy Blur";
	}
}
