/*
 * Sets the spacing between cells in one horizontal row, and the row's height.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuPanelGalleryRow : AbstractMonoBehaviour
{
    #region Inspector Variables

    [SerializeField]
    private HorizontalLayoutGroup _group;
    [SerializeField]
    private LayoutElement _layoutElement;

    #endregion

    public void SetSize(float size, float spacing)
    {
        _group.spacing = spacing;
        // Setting both minHeight and preferredHeight pins the row at exactly this height in its
        // parent layout.
        _layoutElement.minHeight = _layoutElement.preferredHeight = size;
    }
}
