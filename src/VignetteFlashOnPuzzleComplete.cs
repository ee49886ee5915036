/*
 * When the sibling AbstractPuzzle completes, tweens the renderer's "_FlashValue" shader float up
 * to 1 over flashTime, then back to 0 over fadeTime, both with quad-out easing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VignetteFlashOnPuzzleComplete : AbstractMonoBehaviour
{
    private const string FLASH_PROPERTY_NAME = "_FlashValue";

    public float flashTime = 0.5f;
    public float fadeTime = 1f;

    public Color color = Color.white;
    public Renderer renderer;

    AbstractPuzzle _puzzle;

    protected override void Awake()
    {
        base.Awake();
        if (renderer == null)
        {
            // With no renderer assigned, falls back to a direct child named "Quad".
            renderer = transform.Find("Quad").GetComponent<Renderer>();
        }
        _puzzle = GetComponent<AbstractPuzzle>();
    }

    protected override void Start()
    {
        base.Start();
        _puzzle.OnPuzzleCompleteEvent += OnPuzzleComplete;
    }

    public void OnPuzzleComplete(AbstractPuzzle puzzle)
    {
        // Stopping all coroutines first restarts the flash from 0 if a completion arrives
        // mid-flash.
        StopAllCoroutines();
        StartCoroutine(Coroutine_Start());
    }

    IEnumerator Coroutine_Start()
    {
        yield return TweenValue(0, 1, flashTime, Easing.Type.QuadOut, SetLerp);
        yield return TweenValue(1, 0, fadeTime, Easing.Type.QuadOut, SetLerp);
    }

    protected virtual void SetLerp(float t)
    {
        // Writes to this renderer's own material instance, so other users of the material are
        // unaffected.
        renderer.material.SetFloat(FLASH_PROPERTY_NAME, t);
    }
}
