/*
 * The three movement modes: joystick, accelerometer or automatic.
 */
namespace ZenteNo.Movement
{
    public enum MovementType
    {
        Joystick,
        Accelerometer,
        Automatic
    }
}
