/*
 * Abstract MonoBehaviour base for the image slicer components, declaring only a protected
 * constructor.
 */
using UnityEngine;

public abstract class AbstractImageSlicer : AbstractMonoBehaviour
{
    protected AbstractImageSlicer()
    {

    }
}
