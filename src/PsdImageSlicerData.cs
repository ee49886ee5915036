/*
 * ScriptableObject type for Psd slicer data, declaring no fields of its own.
 */
using UnityEngine;

public class PsdImageSlicerData : ScriptableObject
{

}
