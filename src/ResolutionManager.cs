/*
 * Lazily created singleton that collects the display's distinct resolutions once, in its
 * constructor. It builds a fullscreen list and a windowed list of strictly smaller sizes, and
 * tracks which index of each list is in use. Both indices start at the current screen size, or at
 * the last entry if that size is not listed. SetResolution moves the matching index after asking
 * the screen to change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ResolutionManager
{
    // The layout is built for 16:9.
    public const float TargetAspectRatio = 16f / 9f;

    private static ResolutionManager _instance;

    private readonly List<Vector2> _fullscreenResolutions = new List<Vector2>();
    private readonly List<Vector2> _windowedResolutions = new List<Vector2>();

    public static ResolutionManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new ResolutionManager();
            return _instance;
        }
    }

    public bool Initialized { get; private set; }
    public int CurrentFullscreenRes { get; private set; }
    public int CurrentWindowedRes { get; private set; }
    public Vector2 CurrentResolution => new Vector2(Screen.width, Screen.height);
    public IList<Vector2> FullscreenResolutions => _fullscreenResolutions;
    public IList<Vector2> WindowedResolutions => _windowedResolutions;

    private ResolutionManager()
    {
        // Fullscreen offers every size the display supports; windowed only those smaller than the display.
        Resolution display = Screen.currentResolution;
        foreach (Resolution resolution in Screen.resolutions)
        {
            Vector2 size = new Vector2(resolution.width, resolution.height);
            // A size can appear more than once, because entries also differ by refresh rate. Only
            // the first copy is kept, so each index stands for one distinct size.
            if (_fullscreenResolutions.Contains(size))
                continue;

            _fullscreenResolutions.Add(size);
            if (resolution.width < display.width && resolution.height < display.height)
                _windowedResolutions.Add(size);
        }

        // With nothing listed, the display's current size becomes the only fullscreen choice. With
        // no size strictly smaller than the display, the windowed list reuses the whole fullscreen
        // list. After this, neither list is empty.
        if (_fullscreenResolutions.Count == 0)
            _fullscreenResolutions.Add(new Vector2(display.width, display.height));
        if (_windowedResolutions.Count == 0)
            _windowedResolutions.AddRange(_fullscreenResolutions);

        CurrentFullscreenRes = IndexOf(_fullscreenResolutions, CurrentResolution);
        CurrentWindowedRes = IndexOf(_windowedResolutions, CurrentResolution);
        Initialized = true;
    }

    private static int IndexOf(List<Vector2> resolutions, Vector2 size)
    {
        int index = resolutions.IndexOf(size);
        // A size that is not in the list maps to its last entry. The constructor fills both lists
        // first, so this never returns -1.
        return index >= 0 ? index : resolutions.Count - 1;
    }

    /// <summary>
    /// index is not checked against the chosen list. onComplete runs right after the request, in
    /// the same call.
    /// </summary>
    public void SetResolution(int index, bool fullscreen, Action onComplete)
    {
        Vector2 size = fullscreen ? _fullscreenResolutions[index] : _windowedResolutions[index];
        Screen.SetResolution((int)size.x, (int)size.y, fullscreen);

        if (fullscreen)
            CurrentFullscreenRes = index;
        else
            CurrentWindowedRes = index;

        onComplete?.Invoke();
    }
}
