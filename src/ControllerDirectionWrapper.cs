/*
 * Pairs a stick test with a d-pad test, and evaluates each again on every property read.
 */
using System;

public class ControllerDirectionWrapper
{
    private readonly Func<bool> _joystick;
    private readonly Func<bool> _dPad;

    public ControllerDirectionWrapper(Func<bool> joystick, Func<bool> dPad)
    {
        _joystick = joystick;
        _dPad = dPad;
    }

    public bool Joystick => _joystick();
    public bool DPad => _dPad();
}
