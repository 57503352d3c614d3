using ZenteNo.Core.Elements;
using UnityEngine;

namespace ZenteNo.Core
{
    public class SensorsManager
    {
        /// <summary>
        /// Singleton instance.
        /// </summary>
        private static SensorsManager _instance;

        /// <summary>
        /// Location service user.
        /// </summary>
        private readonly Sensor _location;

        /// <summary>
        /// Compass service user.
        /// </summary>
        private readonly Sensor _compass;

        /// <summary>
        /// Gyroscope service user.
        /// </summary>
        private readonly Sensor _gyroscope;

        private SensorsManager()
        {
            _location = new Sensor();
            _compass = new Sensor();
            _gyroscope = new Sensor();
        }

        public static SensorsManager Instance
        {
            // Created on first access. The private constructor keeps this the only instance, so
            // every caller shares the same three Sensor users.
            get { return _instance ?? (_instance = new SensorsManager()); }
        }

        /// <summary>
        /// Returns true if Location is supported on current device.
        /// </summary>
        public bool SupportsLocation()
        {
            return SystemInfo.supportsLocationService;
        }

        /// <summary>
        /// Starts location sensor.
        /// </summary>
        public void StartLocation()
        {
            // Unsupported devices skip both the Sensor user and the platform call, so Start and
            // Stop stay paired without touching Input.location.
            if (!SupportsLocation())
            {
                return;
            }

            _location.Start();

            Input.location.Start();
        }

        /// <summary>
        /// Stops location sensor.
        /// </summary>
        public void StopLocation()
        {
            if (!SupportsLocation())
            {
                return;
            }

            // Release this caller's use first, so IsUsed below reflects only the users that
            // remain.
            _location.Stop();

            // The platform service is turned off only when no user is left, so one caller stopping
            // cannot cut off another.
            if (!_location.IsUsed())
            {
                Input.location.Stop();
            }
        }

        /// <summary>
        /// Returns service status.
        /// </summary>
        public LocationServiceStatus GetLocationStatus()
        {
            return Input.location.status;
        }

        /// <summary>
        /// Returns latest information from location sensor.
        /// </summary>
        public LocationInfo GetLocationData()
        {
            return Input.location.lastData;
        }

        /// <summary>
        /// Start compass.
        /// Compass MUST depends on location sensor so location will be started too.
        /// </summary>
        public void StartCompass()
        {
            // Location is taken here and released in StopCompass. On devices without location,
            // StartLocation returns early and only the compass is enabled.
            StartLocation();

            _compass.Start();

            Input.compass.enabled = true;
        }

        /// <summary>
        /// Stops compass.
        /// </summary>
        public void StopCompass()
        {
            // Releases the location use taken by StartCompass, so each StopCompass must follow a
            // StartCompass.
            StopLocation();

            _compass.Stop();

            if (!_compass.IsUsed())
            {
                Input.compass.enabled = false;
            }
        }

        /// <summary>
        /// Returns is compass started.
        /// </summary>
        public bool IsCompassStarted()
        {
            return Input.compass.enabled;
        }

        /// <summary>
        /// Returns is compass active.
        /// </summary>
        public bool IsCompassActive()
        {
            // Enabled alone does not mean readings have arrived; a timestamp above zero shows at
            // least one compass reading was received.
            return Input.compass.timestamp > 0;
        }

        /// <summary>
        /// Returns compass headings.
        /// </summary>
        public float GetCompassData()
        {
            // trueHeading relies on location, so devices without location support fall back to
            // magneticHeading.
            return SupportsLocation() ? Input.compass.trueHeading : Input.compass.magneticHeading;
        }

        /// <summary>
        /// Returns true if Gyroscope is supported on current device.
        /// </summary>
        public bool SupportsGyroscope()
        {
            return SystemInfo.supportsGyroscope;
        }

        /// <summary>
        /// Returns true if GPS is supported on current device.
        /// </summary>
        public static bool SupportsGps()
        {
            return SystemInfo.supportsLocationService;
        }

        /// <summary>
        /// Starts gyroscope sensor.
        /// </summary>
        public void StartGyroscope()
        {
            if (!SupportsGyroscope())
            {
                return;
            }

            _gyroscope.Start();

            Input.gyro.enabled = true;
        }

        /// <summary>
        /// Stops gyroscope sensor.
        /// </summary>
        public void StopGyroscope()
        {
            // Same pairing rule as location: unsupported devices never count a user.
            if (!SupportsGyroscope())
            {
                return;
            }

            _gyroscope.Stop();

            if (!_gyroscope.IsUsed())
            {
                Input.gyro.enabled = false;
            }
        }

        /// <summary>
        /// Returns is gyroscope started.
        /// </summary>
        public bool IsGyroscopeStarted()
        {
            return Input.gyro.enabled;
        }

        /// <summary>
        /// Returns attitude data as Quaternion.
        /// </summary>
        public Quaternion GetGyroscopeData()
        {
            return Input.gyro.attitude;
        }

        /// <summary>
        /// Returns true if Accelerometer is supported on current device.
        /// </summary>
        public bool SupportsAccelerometer()
        {
            return SystemInfo.supportsAccelerometer;
        }

        /// <summary>
        /// Returns accelerometer data.
        /// </summary>
        public Vector3 GetAccelerometerData()
        {
            return Input.acceleration;
        }
    }
}
