/*
 * The three camera rotation modes: gyroscope, swipe or joystick.
 */
namespace ZenteNo.CameraRotator
{
    public enum CameraRotatorType
    {
        Gyroscope,
        Swipe,
        Joystick
    }
}
