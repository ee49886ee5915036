/*
 * Navigation area bits are powers of two, so they combine into masks.
 */
using UnityEngine;

public enum NavMeshLayers
{
    None = -1,
    Walkable = 1,
    Not_Walkable = 2,
    Jump = 4
}
