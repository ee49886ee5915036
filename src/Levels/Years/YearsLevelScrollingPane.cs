/*
 * Scrolls an image sideways in a seamless loop driven by the level's timeline. A copy made in
 * Start is kept one width to the left, so the pair covers the span as the offset wraps. Hide fades
 * the canvas group out over one second.
 */
using UnityEngine;

namespace Levels.Years
{
  public class YearsLevelScrollingPane : AbstractMonoBehaviour
  {
    [SerializeField]
    private float _rotationsPerSecond = 1f;
    [SerializeField]
    private float _width = 1024f;
    
    [SerializeField]
    private YearsLevel _level;
    [SerializeField]
    private CanvasGroup _canvasGroup;
    [SerializeField]
    private Transform _image;
    
    private Transform _imageCopy;

    protected override void Start()
    {
      base.Start();
      if (_level != null)
      {
        _level.OnTimelineChanged += Set;
      }
      _imageCopy = Instantiate(_image, _image.parent);
      _imageCopy.name = "[IMAGE COPY]";
    }

    public void Set(float value)
    {
      // Wraps into 0..width; width 1024, rate 1 and value 1.25 give 1280 mod 1024 = 256.
      float x = Mathf.Repeat(value * _rotationsPerSecond * _width, _width);
      _image.SetLocalPosition(x: x);
      _imageCopy.SetLocalPosition(x: x - _width);
    }

    public void Hide(AbstractLevel level)
    {
      Easing.TweenValue(1f, 0f, 1f, Easing.Type.Linear, t => { _canvasGroup.alpha = t; });
    }
  }
}
