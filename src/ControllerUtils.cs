/*
 * Wraps one Rewired player in a lazily created singleton so any code can ask through static
 * members for buttons, axes, grid moves, device family and rumble. SetPlayer must run first: until
 * it does, every query returns false or zero and rumble calls do nothing. Button queries go
 * straight to named Rewired actions. Directional booleans go through the ControllerAxisWrapper
 * built in SetPlayer, and GetArrayGridInput combines them into a move through a row-major grid.
 * Rumble patterns with one step are played directly, while longer ones run as a GameCore coroutine
 * whose handle is kept so StopRumble can cancel it.
 */
using Rewired;
using Systems.DialogueBox;
using UnityEngine;

public class ControllerUtils
{
   
    public enum Device
    {
        XBox,
        Ps4,
        Switch,
        SwitchJoyconLeft,
        SwitchJoyconRight
    }

    /// <summary>
    /// GetButtonString turns each value into a Rewired action name; GamepadUp maps to the
    /// "GamepadTop" action.
    /// </summary>
    public enum Button
    {
        Interact,
        Confirm,
        Back,
        Menu,
        GamepadUp,
        None = -1
    }

    /// <summary>
    /// One vibration step; PlayRumble passes the four fields to Joystick.SetVibration in this
    /// order: left amount, right amount, left duration, right duration.
    /// </summary>
    public struct RumbleValue
    {
        public float LeftAmount;
        public float RightAmount;
        public float LeftDuration;
        public float RightDuration;

        public RumbleValue(float leftAmount, float rightAmount, float leftDuration, float rightDuration)
        {
            LeftAmount = leftAmount;
            RightAmount = rightAmount;
            LeftDuration = leftDuration;
            RightDuration = rightDuration;
        }
    }
    /// <summary>
    /// These strings must match the action names in the Rewired input setup, or the queries below
    /// read nothing.
    /// </summary>
    private const string ButtonStringMenu = "Menu";
    private const string ButtonStringInteract = "Interact";
    private const string ButtonStringQuickScroll = "QuickScroll";
    public const string ButtonStringHorizontal = "Horizontal";
    public const string ButtonStringVertical = "Vertical";
    public const string ButtonStringLeft = "Left";
    public const string ButtonStringRight = "Right";
    public const string ButtonStringUp = "Up";
    public const string ButtonStringDown = "Down";
    public const string ButtonStringRotateLeft = "RotateLeft";
    public const string ButtonStringRotateRight = "RotateRight";
    public const string ButtonStringConfirm = "Confirm";
    public const string ButtonStringBack = "Back";
    public const string ButtonStringGamepadTop = "GamepadTop";
    public const string ButtonStringGamepadLeft = "GamepadLeft";
    public const string ButtonStringLeftTrigger = "LeftTrigger";
    public const string ButtonStringRightTrigger = "RightTrigger";

    //---Singleton--------------------------------------------------

    private static ControllerUtils _instance;
    /// <summary>
    /// Created on first access, so static members never see a null instance.
    /// </summary>
    private static ControllerUtils Instance
    {
        get
        {
            return _instance ?? (_instance = new ControllerUtils());
        }
    }
    private Player _player;
    private Controller _controller;
    /// <summary>
    /// While no gamepad is found, the lookup is retried on each access, so a gamepad connected
    /// later is picked up; once found, the reference is kept.
    /// </summary>
    private Controller Controller
    {
        get
        {
            if (_controller == null)
            {
                _controller = _player?.controllers.GetFirstControllerWithTemplate<IGamepadTemplate>();
            }

            return _controller;
        }
    }
    /// <summary>
    /// Stays null until a non-null player is set, which keeps Left, Right, Up and Down false.
    /// </summary>
    private ControllerAxisWrapper _axis;

    private ControllerUtils()
    {
        
    }

    //-------------------------------------------------------------
    
    public static void SetPlayer(Player player)
    {
        Instance._player = player;
        Instance._axis = null;
        if (player != null)
        {
            Instance._axis = new ControllerAxisWrapper(player, false, true);
        }
    }

    /// <summary>
    /// DelayInteract is a one-shot flag read after the null check: with it set, the first Interact
    /// query evaluated returns false and clears it. For example, after DelayInteract = true,
    /// InteractDown is false once, then reports the button normally on the next call.
    /// </summary>
    public static bool InteractDown => Instance._player != null && !DelayInteract && Instance._player.GetButtonDown(ButtonStringInteract);
    public static bool InteractUp => Instance._player != null && !DelayInteract && Instance._player.GetButtonUp(ButtonStringInteract);
    public static bool Interact => Instance._player != null && !DelayInteract && Instance._player.GetButton(ButtonStringInteract);
    public static bool Menu => Instance._player != null && Instance._player.GetButton(ButtonStringMenu);
    public static bool MenuDown => Instance._player != null && Instance._player.GetButtonDown(ButtonStringMenu);
    public static bool MenuUp => Instance._player != null && Instance._player.GetButtonUp(ButtonStringMenu);
    public static bool DpadLeft => Instance._player != null && Instance._player.GetButton(ButtonStringLeft);
    public static bool DpadRight => Instance._player != null && Instance._player.GetButton(ButtonStringRight);
    public static bool DpadUp => Instance._player != null && Instance._player.GetButton(ButtonStringUp);
    public static bool DpadDown => Instance._player != null && Instance._player.GetButton(ButtonStringDown);
    /// <summary>
    /// Both react only on the frame of the press, the same as GetButtonDown(Button.Confirm) or
    /// GetButtonDown(Button.Back).
    /// </summary>
    public static bool ButtonConfirm => Instance._player != null && Instance._player.GetButtonDown(GetButtonString(Button.Confirm));
    public static bool ButtonBack => Instance._player != null && Instance._player.GetButtonDown(GetButtonString(Button.Back));
    
    /// <summary>
    /// Unlike DpadLeft and the other Dpad members, these come from the axis wrapper, not from raw
    /// button state.
    /// </summary>
    public static bool Left => Instance._axis != null && Instance._axis.Left;

    public static bool Right => Instance._axis != null && Instance._axis.Right;

    public static bool Up => Instance._axis != null && Instance._axis.Up;

    public static bool Down => Instance._axis != null && Instance._axis.Down;

    public static bool RotateLeft => Instance._player != null && Instance._player.GetButton(ButtonStringRotateLeft);
    public static bool RotateRight => Instance._player != null && Instance._player.GetButton(ButtonStringRotateRight);
    
    /// <summary>
    /// The bumpers read the same RotateLeft and RotateRight actions as the Rotate properties, but
    /// only on the frame they are pressed.
    /// </summary>
    public static bool LeftBumperDown => Instance._player != null && Instance._player.GetButtonDown(ButtonStringRotateLeft);
    public static bool RightBumperDown => Instance._player != null && Instance._player.GetButtonDown(ButtonStringRotateRight);
    public static bool LeftTriggerDown => Instance._player != null && Instance._player.GetButtonDown(ButtonStringLeftTrigger);
    public static bool RightTriggerDown => Instance._player != null && Instance._player.GetButtonDown(ButtonStringRightTrigger);

    public static bool AnyButtonDown => Instance._player != null && Instance._player.GetAnyButtonDown();
    public static bool AnyButtonUp => Instance._player != null && Instance._player.GetAnyButtonUp();
    public static bool GamepadTopDown => Instance._player != null && Instance._player.GetButtonDown(ButtonStringGamepadTop);
    
    /// <summary>
    /// Stick value with the d-pad overriding each axis on its own; Left beats Right and Up beats
    /// Down. For example, a stick at (0.3, -0.7) with Up held gives (0.3, 1).
    /// </summary>
    public static Vector2 LeftAxis
    {
        get
        {
            if (Instance == null ||  Instance._player == null)
            {
                return Vector2.zero;
            }

            Vector2 axis = Instance._player.GetAxis2D(ButtonStringHorizontal, ButtonStringVertical);

            if (Instance._player.GetButton(ButtonStringLeft))
            {
                axis.x = -1f;
            }
            else if (Instance._player.GetButton(ButtonStringRight))
            {
                axis.x = 1f;
            }

            if (Instance._player.GetButton(ButtonStringUp))
            {
                axis.y = 1f;
            }
            else if (Instance._player.GetButton(ButtonStringDown))
            {
                axis.y = -1f;
            }

            return axis;
        }
    }

    /// <summary>
    /// Stick only, with no d-pad override; RightTrigger reads the QuickScroll axis rather than the
    /// RightTrigger action.
    /// </summary>
    public static Vector2 RawLeftAxis => Instance._player?.GetAxis2D(ButtonStringHorizontal, ButtonStringVertical) ?? Vector2.zero;
    public static float RightTrigger => Instance._player?.GetAxis(ButtonStringQuickScroll) ?? 0f;
    
    public static bool GetButtonDown(Button button) => Instance._player != null && Instance._player.GetButtonDown(GetButtonString(button));
    public static bool GetButtonUp(Button button) => Instance._player != null && Instance._player.GetButtonUp(GetButtonString(button));
    /// <summary>
    /// Reading the getter consumes the flag, so any caller that checks it, including the Interact
    /// properties, clears it for everyone else.
    /// </summary>
    public static bool DelayInteract
    {
        get
        {
            if (_delayInteract)
            {
                _delayInteract = false;
                return true;
            }
            return false;
        }
        set
        {
            _delayInteract = value;
        }
    }
    private static bool _delayInteract;

    //-------------------------------------------------------------

    public static int GetArrayGridInput(int currentIndex, int count, int rowLength, bool invertY = false)
    {
        int index = currentIndex;

        if (!invertY && Up || invertY && Down)
        {
            // Leaves the index unchanged when the target row is too short, for example index 7
            // with count 10 and rowLength 4.
            if (index + rowLength < count)
            {
                index += rowLength;
            }
        }
        else if (!invertY && Down || invertY && Up)
        {
            if (index - rowLength > -1)
            {
                index -= rowLength;
            }
        }

        if (Left)
        {
            // Integer division compares row numbers so the selection does not wrap. For example,
            // index 4 is in row 1 and index 3 is in row 0, so Left from 4 stays put.
            if (index - 1 > -1 && (index - 1) / rowLength == index / rowLength)
            {
                index--;
            }
        }
        else if (Right)
        {
            // Same row and count check for Right, so Right from the last item of a row or of the
            // list does nothing.
            if (index + 1 < count && (index + 1) / rowLength == index / rowLength)
            {
                index++;
            }
        }

        return index;
    }

    //-------------------------------------------------------------
    
    public static string GetButtonString(Button button)
    {
        switch (button)
        {
            case Button.Interact:
                return ButtonStringInteract;
            case Button.Confirm:
                return ButtonStringConfirm;
            case Button.Back:
                return ButtonStringBack;
            case Button.Menu:
                return ButtonStringMenu;
            case Button.GamepadUp:
                return ButtonStringGamepadTop;
            default:
                return "";
        }
    }
    
    /// <summary>
    /// Matches exact controller names; any other name, or no gamepad at all, falls back to XBox.
    /// </summary>
    public static Device GetDevice()
    {
        var controller = Instance.Controller;
        if (controller != null)
        {
            if (controller.name.Equals("Xbox 360 Controller"))
            {
                return Device.XBox;
            }
            if (controller.name.Equals("Xbox One Controller"))
            {
                return Device.XBox;
            }

            if (controller.name.Equals("Sony DualShock 4"))
            {
                return Device.Ps4;
            }
        }


        return Device.XBox;
    }

    /// <summary>
    /// Does nothing unless GameCore reports controller use and a player is set. Any running pattern
    /// is stopped first, then a single step is played directly and longer patterns go to a GameCore
    /// coroutine. Using _instance here is valid because Instance was touched just above.
    /// </summary>
    public static void TriggerRumble(HapticFeedbackPattern pattern)
    {
        if(!GameCore.UsingController)
        {
            return;
        }

        if (Instance._player != null)
        {
            RumbleValue[] values = GetRumblePattern(pattern);

            if (values == null || values.Length < 1)
            {
                return;
            }

            if (_instance._rumbleCo != null)
            {
                StopRumble();
            }

            if (values.Length > 1)
            {
                _instance._rumbleCo = GameCore.Instance.StartCoroutine(GameCore.PlayRumblePattern(values));
            }
            else
            {
                PlayRumble(values[0]);
            }
        }
    }

    /// <summary>
    /// Cancels the pattern coroutine, then zeroes vibration on every connected joystick that
    /// supports it.
    /// </summary>
    public static void StopRumble()
    {
        if (Instance._rumbleCo != null)
        {
            GameCore.Instance.StopCoroutine(Instance._rumbleCo);
        }

        if (Instance._player == null)
        {
            return;
        }

        foreach (Joystick stick in Instance._player.controllers.Joysticks)
        {
            if (stick.supportsVibration)
            {
                if (stick.isConnected)
                {
                    stick.SetVibration(0f, 0f, 0f, 0f);
                }
            }
        }
    }

    /// <summary>
    /// Skipped while a dialogue box is active. Unlike StopRumble, it writes to every
    /// vibration-capable joystick without checking isConnected.
    /// </summary>
    public static void PlayRumble(ControllerUtils.RumbleValue rumble)
    {
        if (!GameCore.UsingController)
        {
            return;
        }

        if (DialogueBoxUI.IsActive)
        {
            return;
        }
        
        if (Instance._player != null)
        {
            foreach (Joystick stick in Instance._player.controllers.Joysticks)
            {
                if (stick.supportsVibration)
                {
                    stick.SetVibration(rumble.LeftAmount, rumble.RightAmount, rumble.LeftDuration, rumble.RightDuration);
                }
            }
        }
    }

    /// <summary>
    /// Handle of the coroutine playing a multi-step pattern, kept so TriggerRumble and StopRumble
    /// can cancel it.
    /// </summary>
    private Coroutine _rumbleCo;

    /// <summary>
    /// The three motor strengths and three durations are combined per pattern in GetRumblePattern.
    /// </summary>
    private const float RumbleLight = 0.05f;
    private const float RumbleMedium = 0.1f;
    private const float RumbleHeavy = 0.15f;

    private const float DurationShort = 0.03f;
    private const float DurationMedium = 0.06f;
    private const float DurationLong = 0.09f;

    /// <summary>
    /// Impacts and unknown patterns return one step, which TriggerRumble plays directly;
    /// notifications return two steps, which send them down the coroutine path. An unknown pattern
    /// gets light strength with medium duration.
    /// </summary>
    private static RumbleValue[] GetRumblePattern(HapticFeedbackPattern pattern)
    {
        switch (pattern)
        {
            default:
                return new[] { new RumbleValue(RumbleLight, RumbleLight, DurationMedium, DurationMedium) };
            case HapticFeedbackPattern.ImpactLight:
                return new[] { new RumbleValue(RumbleLight, RumbleLight, DurationShort, DurationShort) };
            case HapticFeedbackPattern.ImpactMedium:
                return new[] { new RumbleValue(RumbleMedium, RumbleMedium, DurationMedium, DurationMedium) };
            case HapticFeedbackPattern.ImpactHeavy:
                return new[] { new RumbleValue(RumbleHeavy, RumbleHeavy, DurationLong, DurationLong) };
            case HapticFeedbackPattern.NotificationSuccess:
                return new[]
                {
                        new RumbleValue(RumbleHeavy, RumbleHeavy, DurationMedium, DurationMedium),
                        new RumbleValue(RumbleLight, RumbleLight, DurationShort, DurationShort)
                };

            case HapticFeedbackPattern.NotificationWarning:
                return new[] {  new RumbleValue(RumbleHeavy, RumbleHeavy, DurationLong, DurationLong),
                    new RumbleValue(RumbleMedium, RumbleMedium, DurationShort, DurationShort)
            };

            case HapticFeedbackPattern.NotificationFailure:
                return new[] {  new RumbleValue(RumbleHeavy, RumbleHeavy, DurationLong, DurationLong),
                new RumbleValue(RumbleHeavy, RumbleHeavy, DurationLong, DurationLong)
            };
        }
    }
}
