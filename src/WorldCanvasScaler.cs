/*
 * Makes Unity attach a Canvas alongside it; it declares no members of its own.
 */
using UnityEngine;

[RequireComponent(typeof(Canvas))]
public class WorldCanvasScaler : AbstractMonoBehaviour
{
}
