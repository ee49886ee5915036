/*
 * Abstract base for mesh slice behaviours, adding only a protected constructor to
 * AbstractMonoBehaviour.
 */
using UnityEngine;

public abstract class AbstractMeshSliceBehaviour : AbstractMonoBehaviour
{
    protected AbstractMeshSliceBehaviour()
    {

    }
}
