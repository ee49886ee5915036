/*
 * Component holding a text colour and a background colour that starts fully transparent.
 */
using UnityEngine;

public class HierarchyStyle : AbstractMonoBehaviour
{
    [Header("Colors")]

    public Color textColor = Color.white;
    public Color backgroundColor = new Color(1, 1, 1, 0);
}
