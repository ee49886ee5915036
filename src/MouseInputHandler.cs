/*
 * Reports hover on this object to CursorManager from either mouse or UI pointer events; the
 * _mouseOver flag makes a repeated enter or exit report only once.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MouseInputHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private bool _mouseOver;
    private void OnMouseEnter()
    {
        if(!_mouseOver)
            CursorManager.Instance.MouseOver(gameObject);
        _mouseOver = true;
    }

    private void OnMouseExit()
    {
        if(_mouseOver)
            CursorManager.Instance.MouseExit(gameObject);
        _mouseOver = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        OnMouseEnter();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        OnMouseExit();
    }

    private void OnDisable()
    {
        // Disabling reports an exit so the manager keeps no hover on an object that gets no more
        // events; the check covers a missing manager.
        if(CursorManager.Instance != null)
            CursorManager.Instance.MouseExit(gameObject);
        _mouseOver = false;
    }
}
