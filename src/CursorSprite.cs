/*
 * Draws a software cursor as a UI Image and hides the system cursor. With a mouse the image
 * follows the pointer every LateUpdate; in controller mode callers place it through
 * SetControllerCursorPosition. GameCore's input-type event switches sorting order, lock state and
 * visibility. ShowCursor stores the current CursorDetails, which sprite swaps, the offset and
 * re-showing later read.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CursorSprite : MonoBehaviour
{
    public enum CursorState { Open, Point, Grab }
    
    private const string SHADER_NAME = "_GAME/UI/Cursor Sprite";
    
    private Canvas _canvas;
    private Image _image;
    private Shader _shader;
    private Material _material;
    private bool _controllerCursorVisible;

    public Vector3 Position => _image.rectTransform.position;
    private readonly WaitForSeconds _animateShowAnimatedTime = new WaitForSeconds(0.1f);

    /// <summary>
    /// With a mouse the image is always enabled whatever the value; with a controller it follows
    /// the value; with touch it stays hidden.
    /// </summary>
    public bool Visible
    {
        get => _controllerCursorVisible;
        set
        {
            _controllerCursorVisible = value;
            _image.enabled = GameCore.UsingMouse || (GameCore.UsingController && value);
        }
    }

    private CursorConfig.CursorDetails _shownCursor;
    /// <summary>
    /// Set by a forced SetState and cleared only by RemoveForcedState; while set, non-forced sprite
    /// changes, including those made by ShowCursor, are ignored.
    /// </summary>
    private bool _stateForced;

    void Awake()
    {
        _image = GetComponent<Image>();
        _canvas = _image.canvas;
        _image.enabled = false;
        Cursor.visible = false;
        // Removed again in OnDestroy so a destroyed cursor is never called on input changes.
        GameCore.OnInputTypeChanged += InputTypeChanged;
    }

    private void Start()
    {
        if (GameCore.UsingMouse)
        {
            // Order 1001 draws the cursor canvas above canvases with lower orders; controller mode
            // drops it back to 0.
            _canvas.sortingOrder = 1001;
            EnableMouseCursor();
        }
    }

    void OnDestroy()
    {
        GameCore.OnInputTypeChanged -= InputTypeChanged;
        if (_material != null)
            Destroy(_material);
    }

    void InputTypeChanged(GameCore.InputType input)
    {
        switch (input)
        {
            case GameCore.InputType.Controller:
                Cursor.visible = false;
                if (Application.isPlaying)
                {
                    UnityEngine.Cursor.lockState = CursorLockMode.Locked;
                }
                _canvas.sortingOrder = 0;
                // Controller mode shows the image only if Visible was last set true.
                _image.enabled = Visible;
                break;
            case GameCore.InputType.Touch:
                Cursor.visible = false;
                _image.enabled = false;
                break;
            case GameCore.InputType.Mouse:
                _canvas.sortingOrder = 1001;
                EnableMouseCursor();
                // Re-applies the stored details in the Open state so sprite, size and material
                // match the mouse cursor again.
                ShowCursor(_shownCursor, CursorState.Open);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(input), input, null);
        }
    }

    void LateUpdate()
    {
        if (!GameCore.UsingMouse)
            return;

        // LateUpdate runs after all Update calls, so the image tracks the final pointer position;
        // Offset shifts the image away from the raw pointer.
        _image.rectTransform.position = Input.mousePosition + (Vector3)_shownCursor.Offset;
    }

    public void ShowCursor(CursorConfig.CursorDetails details, CursorState state = CursorState.Open)
    {
        // Under touch the image stays hidden, but the details are still stored for a later switch
        // to mouse.
        if(!GameCore.UsingTouch)
            _image.enabled = true;

        _shownCursor = details;
        SetState(state);
        // Size is one value, so the cursor is always square: Size 48 gives a 48 by 48 rect.
        _image.rectTransform.sizeDelta = Vector2.one * details.Size;
        if (details.UseTemplate)
        {
            _image.material = Material;
            SetMaterialColors(details.SleeveColour, details.HandColour, details.BorderColour);
        }
        else
        {
            _image.material = null;
        }
    }

    public void SetState(CursorState state, bool force = false)
    {
        if (force)
        {
            _stateForced = true;
        }

        // Example: after SetState(Grab, true), a plain SetState(Point) returns here and the grab
        // sprite stays until RemoveForcedState; another forced call still applies.
        if (_stateForced && !force)
            return;
        
        switch (state)
        {
            case CursorState.Open:
                _image.sprite = _shownCursor.BaseSprite;
                break;
            case CursorState.Point:
                _image.sprite = _shownCursor.HoverSprite;
                break;
            case CursorState.Grab:
                _image.sprite = _shownCursor.GrabSprite;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(state), state, null);
        }
    }

    public void RemoveForcedState()
    {
        _stateForced = false;
    }

    private void EnableMouseCursor()
    {
        _image.enabled = true;
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.None;
    }

    public void SetControllerCursorPosition(Vector2 position)
    {
        _image.rectTransform.position = position;
    }

    public void SetCursorTransition(CursorConfig.CursorDetails startCursor, CursorConfig.CursorDetails endCursor, float value)
    {
        // Only the template colours blend: value 0 gives the start colours, 1 the end ones and 0.5
        // each colour halfway between.
        SetMaterialColors(Color.Lerp(startCursor.SleeveColour, endCursor.SleeveColour, value),
                          Color.Lerp(startCursor.HandColour, endCursor.HandColour, value),
                          Color.Lerp(startCursor.BorderColour, endCursor.BorderColour, value));
    }
    
    private void SetMaterialColors(Color sleeveColour, Color handColour, Color borderColour)
    {
        Material.SetColor("_ColorSleeve", sleeveColour);
        Material.SetColor("_ColorHand", handColour);
        Material.SetColor("_ColorBorder", borderColour);
    }

    Shader Shader
    {
        get
        {
            if (_shader == null)
            {
                // Looked up once and cached, by name or through BundleManager depending on whether
                // asset bundles are disabled.
                _shader = BundleManager.AssetBundlesDisabled ? Shader.Find(SHADER_NAME) : BundleManager.FindShader(SHADER_NAME);
            }
            return _shader;
        }
    }
    
    Material Material
    {
        get
        {
            if (_material == null)
            {
                // One material per cursor, created on first use, hidden and never saved with the
                // scene.
                _material = new Material(Shader) { name = $"INSTANCED Cursor MATERIAL", hideFlags = HideFlags.HideAndDontSave };
            }
            return _material;
        }
    }

    public void PlayAnimation(CursorConfig.CursorDetails shownCursor, int flashCount = 1)
    {
        StartCoroutine(coroutine_Animate(shownCursor, flashCount));
    }

    private IEnumerator coroutine_Animate(CursorConfig.CursorDetails cursorDetails, int flashCount)
    {
        if (cursorDetails.AnimationSprite == null)
            yield break;
        
        // Each flash shows the animation sprite, then the base sprite, for 0.1 s each, so
        // flashCount 3 takes about 0.6 s and always ends on the base sprite.
        for (int i = 0; i < flashCount; i++)
        {
            _image.sprite = cursorDetails.AnimationSprite;
            yield return _animateShowAnimatedTime;
            _image.sprite = cursorDetails.BaseSprite;
            yield return _animateShowAnimatedTime;
        }

    }

    public void SetCursorVisible(bool isVisible)
    {
        // Fades alpha from its current value over 0.3 s; each step also resets the RGB channels to
        // white.
        Easing.TweenValue(_image.color.a, isVisible ? 1 : 0, 0.3f, Easing.Type.Linear, (a) => { _image.color = new Color(1, 1, 1, a); }, null);
    }
}
