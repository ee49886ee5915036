/*
 * Holds per-slice descriptive data set in the inspector or saved with the object: display name,
 * ID, index, center offset, neighbor objects, and group name and ID, all exposed through read-only
 * properties.
 */
using UnityEngine;

public class ImageSlicerMetadata : AbstractMonoBehaviour
{
    [SerializeField]            private string       _displayName;
    [SerializeField]            private string       _id;
    [SerializeField]            private int          _index;
    [SerializeField]            private Vector2      _centerOffset;
    [SerializeField]            private GameObject[] _neighbors;
    [SerializeField]            private string       _groupName;
    [SerializeField]            private string       _groupID;

    public string DisplayName   => _displayName;
    public string ID            => _id;
    public int    Index         => _index;
    public Vector2 CenterOffset => _centerOffset;
    public GameObject[] Neighbors => _neighbors;
    public string GroupName     => _groupName;
    public string GroupID       => _groupID;
}
