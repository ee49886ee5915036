/*
 * Tracks one step of a content sequence through Waiting, Started and Complete, and raises an event
 * for each lifecycle call so attached components can react. A sequence calls Setup with the node's
 * list position, may call PreStart while a transition is halfway, then StartNode and later
 * CompleteNode; every state assignment also raises OnStateChangedEvent with the old and new value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public sealed class ContentNode : AbstractMonoBehaviour
{
    public enum State
    {
        Waiting,
        Started,
        Complete
    }
    
    public int Index { get; private set; }
    public bool IsActiveNode { get; set; }
    public State CurrentState
    {
        get => _currentState;
        // Raises OnStateChangedEvent on every assignment, even when the value does not change.
        private set
        {
            var oldState = _currentState;
            _currentState = value;
            OnStateChangedEvent?.Invoke(oldState, _currentState);
        }
    }
    public CameraRegion CameraRegion
    {
        get => _cameraRegion.region; set {} 
    }
    public CameraRegionComponent CameraRegionComponent => _cameraRegion;
    public delegate void StateChangeHandler(State previousState, State newState);
    public event StateChangeHandler OnStateChangedEvent;
    public event Action OnSetupEvent;
    public event Action OnPreStart;
    public event Action OnStartEvent;
    public event Action OnCompleteEvent;

    [SerializeField] private CameraRegionComponent _cameraRegion;

    private State _currentState;
    
    public void Setup(int index)
    {
        Index = index;
        OnSetupEvent?.Invoke();
    }

    public void PreStart() => OnPreStart?.Invoke();
    public void StartNode()
    {
        Debug.Log($"[ContentSequenceNode] Node '{gameObject.name}' ({GetType().Name}) {" STARTED".Colored(MoreColors.Orange)}");
        CurrentState = State.Started;
        OnStartEvent?.Invoke();
    }

    public void CompleteNode()
    {
        // The early return stops repeated calls from raising the completion events again.
        if (CurrentState == State.Complete)
            return;
        
        Debug.Log($"[ContentSequenceNode] Node '{gameObject.name}' ({GetType().Name}) {" COMPLETE".Colored(MoreColors.Green)}");
        CurrentState = State.Complete;
        OnCompleteEvent?.Invoke();
    }
}
