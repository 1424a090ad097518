/*
 * Joystick state event data: axes with name, value and type, plus the numbers of pressed buttons.
 * The constructor starts both lists empty rather than null.
 */
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class JoystickAxisState
    {
        internal string Name;
        internal float Value;
        internal string  Type;
    }

    internal class JoystickStateEventArgs : System.EventArgs
    {
        internal List<JoystickAxisState> Axes;
        internal List<int> PressedButtons;

        internal JoystickStateEventArgs()
        {
            Axes = new List<JoystickAxisState>();
            PressedButtons = new List<int>();
        }
    }

}
