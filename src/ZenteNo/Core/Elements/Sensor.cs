/*
 * Counts current users of a sensor: Start increments, Stop decrements without going below zero,
 * and IsUsed reports whether the count is above zero.
 */
namespace ZenteNo.Core.Elements
{
    public class Sensor
    {
        private int _useCount;

        public Sensor() { }

        public void Start()
        {
            _useCount++;
        }

        public void Stop()
        {
            if ((_useCount -= 1) < 0)
                _useCount = 0;
        }

        public bool IsUsed()
        {
            return _useCount > 0;
        }
    }
}
