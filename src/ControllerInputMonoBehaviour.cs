/*
 * Input reads as enabled only when the raw flag is set, no dialogue box shows and a controller is
 * in use; setting changes just the raw flag.
 */
using UnityEngine;

public class ControllerInputMonoBehaviour : AbstractMonoBehaviour, ITakeControllerInput
{
    public virtual bool ControllerInputEnabled
    {
        get => RawControllerInputEnabled && !Systems.DialogueBox.DialogueBoxUI.IsActive && GameCore.UsingController;
        set => RawControllerInputEnabled = value;
    }

    protected bool RawControllerInputEnabled { get; private set; }
}
