/*
 * Component with no members beyond what AbstractMonoBehaviour provides.
 */
using UnityEngine;

public class ClockLevelCharacterHair : AbstractMonoBehaviour
{

}
