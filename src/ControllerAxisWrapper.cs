/// <summary>
/// Turns one Rewired player's stick tilts and d-pad presses into four direction queries for menu
/// movement. Every query runs WasPressed, which first calls Clear, so all four directions share one
/// repeat timer and one reset flag. D-pad presses always fire. A stick tilt past 0.3 fires once,
/// then fires again only after the timer stops running. Centring the stick clears the timer.
/// </summary>
public class ControllerAxisWrapper
{
    private readonly ControllerDirectionWrapper _left;
    private readonly ControllerDirectionWrapper _right;
    private readonly ControllerDirectionWrapper _up;
    private readonly ControllerDirectionWrapper _down;

    private readonly Timer _timer;
    private const float InitialDelay = 0.5f;
    private const float Delay = 0.2f;
    /// <summary>
    /// Set when a stick press has just been reported; the next query of any direction consumes it
    /// in Clear to start the repeat wait.
    /// </summary>
    private bool _timerResetTriggered;
    
    /// <summary>
    /// When true, a stick press is reported once and not again until every axis is back inside the
    /// 0.3 threshold.
    /// </summary>
    private readonly bool _downOnce;
    private bool _wasAxisDown;
    
    private readonly bool _useAxis;
    
    public ControllerAxisWrapper(Rewired.Player player, bool downOnce = false, bool useAxis = true)
    {
        _left = new ControllerDirectionWrapper(() => player.GetAxis("Horizontal") < -0.3f, () => player.GetButtonDown("Left"));
        _right = new ControllerDirectionWrapper(() => player.GetAxis("Horizontal") > 0.3f, () => player.GetButtonDown("Right"));
        _up = new ControllerDirectionWrapper(() => player.GetAxis("Vertical") > 0.3f, () => player.GetButtonDown("Up"));
        _down = new ControllerDirectionWrapper(() => player.GetAxis("Vertical") < -0.3f, () => player.GetButtonDown("Down"));
        _timer = new Timer(InitialDelay, false);
        _downOnce = downOnce;
        _useAxis = useAxis;
    }

    public bool Left => WasPressed(_left);
    public bool Right => WasPressed(_right);

    public bool Up => WasPressed(_up);

    public bool Down => WasPressed(_down);

    private bool WasPressed(ControllerDirectionWrapper direction)
    {
        if (!_useAxis)
        {
            return direction.DPad;
        }
        
        Clear();
        
        if (NoJoystickSelected())
        {
            _wasAxisDown = false;
            _timer.Clear();   
        }

        if (direction.DPad) return true;
        
        if (_timer.Running && !_timerResetTriggered) return false;

        if (direction.Joystick && !_wasAxisDown)
        {
            _timerResetTriggered = true;
            if (_downOnce) _wasAxisDown = true;

            return true;

        }

        return false;

    }

    private bool NoJoystickSelected() => !_left.Joystick && !_right.Joystick && !_up.Joystick && !_down.Joystick;

    public void Clear()
    {
        if (!_timerResetTriggered) return;
        // The wait is InitialDelay (0.5) when the timer reports Cleared, as after the stick was
        // centred, and Delay (0.2) otherwise, so a held tilt fires, pauses longer once, then
        // repeats faster.
        _timer.Start(_timer.Cleared ? InitialDelay : Delay);
        _timerResetTriggered = false;
    }
}
