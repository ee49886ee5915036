/*
 * Keeps a centred RectTransform at the target aspect ratio, with its height equal to the parent
 * canvas height. Awake sizes it once, then a coroutine polls the canvas size twice a second and
 * rescales only when it has changed. Each rescale raises OnAspectScaled with the resized rect so
 * listeners can lay out against it.
 */
using System;
using System.Collections;
using UnityEngine;

public class ScreenSpaceAspectEnforcer : MonoBehaviour
{
    public event Action<RectTransform> OnAspectScaled;
    
    private RectTransform _canvasRect;
    private RectTransform _rectTransform;
    private Vector2 _lastSize = Vector2.zero;
    private Coroutine _updateCo;

    private const float UpdateFrequency = 0.5f;

    void Awake()
    {
        _rectTransform = transform as RectTransform;
        var canvas = GetComponentInParent<Canvas>();
        _canvasRect = canvas != null ? canvas.transform as RectTransform : null;
        // Without a canvas rect, the object is stretched to fill its parent and the component
        // disables itself.
        if (_canvasRect == null)
        {
            if (_rectTransform != null)
            {
                _rectTransform.anchorMin = Vector2.zero;
                _rectTransform.anchorMax = Vector2.one;
                _rectTransform.sizeDelta = Vector2.zero;
            }

            enabled = false;
            return;
        }
        // With both anchors at the centre, sizeDelta is the rect's actual size.
        _rectTransform.anchorMin = new Vector2(.5f, .5f);
        _rectTransform.anchorMax = new Vector2(.5f, .5f);

        ScaleAspectToCanvasSize();
        _updateCo = StartCoroutine(CheckForScaleChanges());
    }

    void OnDestroy()
    {
        StopCoroutine(_updateCo);
    }

    IEnumerator CheckForScaleChanges()
    {
        var wait = new WaitForSeconds(UpdateFrequency);
        while (true)
        {
            // Polling every 0.5 s avoids reading the canvas rect every frame; changes below 0.1
            // units in both axes are ignored.
            if(ShouldUpdateScale())
                ScaleAspectToCanvasSize();

            yield return wait;
        }
    }

    bool ShouldUpdateScale()
    {
        float heightDifference = Mathf.Abs(_canvasRect.rect.height - _lastSize.y);
        float widthDifference = Mathf.Abs(_canvasRect.rect.width - _lastSize.x);
        const float tolerance = 0.1f;
        return heightDifference > tolerance || widthDifference > tolerance;
    }

    public void ScaleAspectToCanvasSize()
    {
        _lastSize.y = _canvasRect.rect.height;
        _lastSize.x = _canvasRect.rect.width;

        // Only height and the target ratio set the size: a 1080 tall canvas at 16:9 gives 1920 by
        // 1080. A width-only change triggers a rescale with the same result.
        _rectTransform.sizeDelta = new Vector2(_lastSize.y * ResolutionManager.TargetAspectRatio, _lastSize.y); 
        OnAspectScaled?.Invoke(_rectTransform);
    }
}
