/*
 * Stores an editor-created list of sprites, each with offset, size, a scale multiplier from 0.001
 * to 10, and a translation ID.
 */
using UnityEngine;

[CreateAssetMenu]
public class GalleryImages : ScriptableObject
{
	[System.Serializable]
	public struct Details
	{
		public Sprite Image;
		public Vector2 Offset;
		public Vector2 Size;
		[Range(0.001f, 10f)] public float SizeMultiplier;
		public string TranslationID;
	}

	public Details[] ImageDetails;
}
