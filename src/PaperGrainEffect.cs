/*
 * Full-screen image effect that draws a tiled paper texture over the camera image through a
 * Colorful BaseEffect. The base class builds Material from the shader named by GetShaderName. The
 * player's settings switch the component on or off at start and whenever they change.
 */
using Colorful;
using UnityEngine;

[ExecuteInEditMode]
public class PaperGrainEffect : BaseEffect
{
    private const string SHADER_PATH = "_GAME/Effects/PaperGrain";
    private const string TEXTURE_PATH = "Effects/img_effects_paper";
    private Texture _texture;
    private static readonly Vector2 OVERLAY_UV_TILING = new Vector2(5, 10);

    protected override void Start () 
    {
        base.Start();
        // Subscribed here and removed in OnDestroy.
        SettingsData.Data.OnSettingsChangedEvent += SetEnabledFromPlayerData;
        SetEnabledFromPlayerData();
    }

    protected virtual void OnDestroy()
    {
        SettingsData.Data.OnSettingsChangedEvent -= SetEnabledFromPlayerData;
    }

    private void SetEnabledFromPlayerData()
    {
        enabled = SettingsData.Data.PaperEffectEnabled;
    }

    protected override void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // The first rendered frame loads the texture and passes the image through unchanged; if
        // loading finds nothing, every frame passes through and retries.
        if (_texture == null)
        {
            _texture = Resources.Load<Texture>(TEXTURE_PATH);
            Graphics.Blit(source, destination);
            return;
        }
        
        Material.SetTexture("_OverlayTex", _texture);
        // The overlay repeats 5 times across and 10 times down the screen.
        Material.SetTextureScale("_OverlayTex", OVERLAY_UV_TILING);
        
        Graphics.Blit(source, destination, Material);
    }

    protected override string GetShaderName()
    {
        return SHADER_PATH;
    }
}
