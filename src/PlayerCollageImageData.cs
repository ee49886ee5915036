/*
 * Keeps a player-made collage picture as PNG bytes with its size and an availability state, and
 * shows it through a material loaded from Resources. OnInit must run first: it loads the material,
 * gives it the default texture, and swaps in the stored picture when the state is Available.
 * Setting Image encodes the texture, marks it Available, saves the player data and rebuilds the
 * cached texture from the bytes. Reading Image decodes from a file once and falls back to the
 * default texture, and SaveImage writes the cached texture back to that file.
 */
using UnityEngine;

[System.Serializable]
public class PlayerCollageImageData
{
	public enum State
	{
		Unavailable,
		Available
	}
	private const string PATH_MATERIAL = "mat_butterfly";

	private const string PATH_TEXTURE = "img_butterfly_default";

	/// <summary>
	/// Resolves to the persistent data folder followed by "/ButterflyImage.png".
	/// </summary>
	private static string FilePath => Application.persistentDataPath + "/" + FileName;

	[field: SerializeField]
	public byte[] CollageImageData { get; set; }

	[SerializeField]
	public State CurrentState;

	[SerializeField]
	public int Width;

	[SerializeField]
	public int Height;

	private Material _material;

	private Texture2D _collageImageTexture;

	public const string FileName = "ButterflyImage.png";

	public Material Material => _material;

	public Texture2D Image
	{
		get
		{
			// While unavailable the default resource is returned and nothing is cached.
			if (CurrentState == State.Unavailable)
			{
				return Resources.Load<Texture2D>("img_butterfly_default");
			}
			// The file is decoded only on the first read and then reused until the setter replaces
			// it.
			if (_collageImageTexture == null)
			{
				_collageImageTexture = LoadImage();
			}
			return _collageImageTexture;
		}
		set
		{
			CollageImageData = value.EncodeToPNG();
			Width = value.width;
			Height = value.height;
			CurrentState = State.Available;
			PlayerData.Data.Save();
			// The old cached texture is destroyed only if it is neither the incoming texture nor
			// the shared default resource, so neither of those is freed while still in use.
			if (_collageImageTexture != null && _collageImageTexture != value && _collageImageTexture != Resources.Load<Texture2D>(PATH_TEXTURE))
			{
				Object.Destroy(_collageImageTexture);
			}
			// The cache is rebuilt from the PNG bytes, and LoadImage resizes it to the decoded
			// picture.
			_collageImageTexture = new Texture2D(Width, Height);
			_collageImageTexture.LoadImage(CollageImageData);
			_material.mainTexture = _collageImageTexture;
		}
	}

	public void OnInit()
	{
		_material = Resources.Load<Material>("mat_butterfly");
		_material.mainTexture = Resources.Load<Texture>("img_butterfly_default");
		if (CurrentState == State.Available)
		{
			_material.mainTexture = Image;
		}
	}

	public void OnDestroy()
	{
	}

	private Texture2D LoadImage()
	{
		byte[] array = PunkPlayerPrefs.LoadImageData(FilePath, FileName);
		// A missing or empty file flips the state to Unavailable, so later reads of Image return
		// the default without touching the file again.
		if (array == null || array.Length == 0)
		{
			Debug.Log("[PlayerCollageImageData] Couldn't find/load image file, using default instead!");
			CurrentState = State.Unavailable;
			return Resources.Load<Texture2D>("img_butterfly_default");
		}
		Texture2D texture2D = new Texture2D(Width, Height);
		texture2D.LoadImage(array);
		return texture2D;
	}

	public void SaveImage()
	{
		// Expects the cached texture to have been set through Image when the state is Available.
		if (CurrentState != State.Unavailable)
		{
			PunkPlayerPrefs.SaveImageData(FilePath, FileName, _collageImageTexture.EncodeToPNG());
		}
	}
}
