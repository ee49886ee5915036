/*
 * A component derived from AbstractMonoBehaviour that declares no members of its own.
 */
using UnityEngine;

public class PolygonDecimator : AbstractMonoBehaviour
{
}
