/*
 * Shows the saved collage image on this object's renderer, or hides the renderer and logs a
 * warning when CollageData does not report the image as Available.
 */
using UnityEngine;

public class SavedTexture : AbstractMonoBehaviour
{
    private Renderer _renderer;

    protected override void Awake()
    {
        base.Awake();
        _renderer = GetComponent<Renderer>();
    }

    protected override void Start()
    {
        base.Start();

        if (CollageData.Data.CollageImageState == PlayerCollageImageData.State.Available)
        {
            _renderer.material.mainTexture = CollageData.Data.CollageImage;
        }
        else
        {
            Debug.LogWarning("Collage image data not available.");
            _renderer.enabled = false;
        }
    }
}
