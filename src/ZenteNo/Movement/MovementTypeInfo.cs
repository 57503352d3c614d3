using System;

namespace ZenteNo.Movement
{
    /// <summary>
    /// Informacje o klasch opisujących movement.
    /// </summary>
    public class MovementTypeInfo 
    {
        //wartości przepisywane ręcznie, w kolejności typu MovementType
        public static Type[] Classes = new[]
        {
            typeof(JoystickMovement), typeof(AccelerometerMovement), typeof(GpsMovement)
        };

        /// <summary>
        /// Indexes by the enum's integer value; a value past the array end throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static Type GetClass(MovementType type)
        {
            return Classes[(int) type];
        }
    }
}
