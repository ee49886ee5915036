/*
 * Serialized lookup from a controller type and a button to an icon sprite; the one-argument
 * overload asks ControllerUtils for the current device.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "GAME/Port/Controller Icons")]
public class ControllerIcons : ScriptableObject
{
    public enum Button
    {
        GamepadDown,
        GamepadLeft,
        GamepadRight,
        GamepadUp,
        Menu,
        Select,
        LeftStick,
        RightStick,
        LeftBumper,
        RightBumper,
        LeftTrigger,
        RightTrigger,
        DPadDown,
        DPadLeft,
        DPadRight,
        DPadUp
    }

    [Serializable]
    private class ButtonPair
    {
        public Button Button;
        public Sprite Sprite;
    }
    
    [Serializable]
    private class ButtonSet
    {
        public ControllerUtils.Device Device;
        public ButtonPair[] Buttons;
    }

    [SerializeField]
    private ButtonSet[] _sets;

    /// <summary>
    /// Indexes by enum position and ignores the stored Device and Button fields, so _sets and each
    /// Buttons array must follow their enums' order exactly.
    /// </summary>
    public Sprite GetButton(ControllerUtils.Device device, Button button) => _sets[(int)device].Buttons[(int)button].Sprite;
    
    public Sprite GetButton(Button button) => GetButton(ControllerUtils.GetDevice(), button);
}
