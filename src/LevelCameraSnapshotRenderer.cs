/*
 * Renders the level camera once into a new screen-sized texture and hands that texture to
 * OnFrameCapturedEvent listeners. Capture waits for WaitForEndOfFrame, after the frame's own
 * rendering. The camera's target is swapped only around the single Render call and then restored,
 * so what the screen shows is unchanged. The instance is the last renderer to wake.
 */
using System;
using System.Collections;
using UnityEngine;

public class LevelCameraSnapshotRenderer : AbstractMonoBehaviour
{
    public static LevelCameraSnapshotRenderer Instance { get; private set; }

    public event Action<RenderTexture> OnFrameCapturedEvent;

    protected override void Awake()
    {
        base.Awake();

        Instance = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (Instance == this)
            Instance = null;
    }

    public void CaptureFrame()
    {
        StartCoroutine(coroutine_CaptureFrame());
    }

    private IEnumerator coroutine_CaptureFrame()
    {
        yield return new WaitForEndOfFrame();

        Camera camera = LevelCamera.Instance.Camera;
        RenderTexture texture = new RenderTexture(Screen.width, Screen.height, 24);
        RenderTexture previous = camera.targetTexture;

        camera.targetTexture = texture;
        camera.Render();
        camera.targetTexture = previous;

        OnFrameCapturedEvent?.Invoke(texture);
    }
}
