/*
 * Maps a CameraRotatorType to its rotator class by the enum's integer value. The array order must
 * therefore match the enum's value order.
 */
using System;

namespace ZenteNo.CameraRotator
{
    public class CameraRotatorInfo
    {
        public static Type[] Classes = new Type[]
        {
            typeof(GyroscopeCameraRotator),
            typeof(SwipeCameraRotator),
            typeof(JoystickCameraRotator)
        };
        
        public static Type GetClass(CameraRotatorType type)
        {
            return Classes[(int)type];
        }
    }
}
