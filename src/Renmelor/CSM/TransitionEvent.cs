/*
 * Concrete UnityEvent type carrying TransitionEventInfo, so TransitionProperties can serialize it.
 */
using UnityEngine.Events;

namespace Renmelor.CSM
{
    [System.Serializable]
    public class TransitionEvent : UnityEvent<TransitionEventInfo>{}
}
