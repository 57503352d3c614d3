// Stand-in for the Unity engine, written for this project from how its scripts call it: the
// application, time, the screen and the device's sensors. The host sets what a device would report.
using System;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum SystemLanguage
    {
        English,
        French,
        German,
        Italian,
        Polish,
        Spanish,
        Unknown
    }

    public static class Application
    {
        public static string persistentDataPath { get; set; }
        public static SystemLanguage systemLanguage { get; set; }
        public static string loadedLevelName { get; internal set; }

        /// <summary>
        /// Called during a frame, the level replaces the scene at the end of it.
        /// </summary>
        public static void LoadLevel(string name)
        {
            if (Scene.InFrame)
                Scene.PendingLevel = name;
            else
                Scene.LoadLevel(name);
        }

        /// <summary>
        /// A phone would open its browser; here the address is printed.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            GameObject prefab;
            return Scene.Resources.TryGetValue(path, out prefab) ? prefab : null;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Screen
    {
        public static int width { get; set; }
        public static int height { get; set; }
        public static float dpi { get; set; }
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class SystemInfo
    {
        public static bool supportsGyroscope { get; set; }
        public static bool supportsLocationService { get; set; }
        public static bool supportsAccelerometer { get; set; }
    }

    public static class QualitySettings
    {
        static int _level;

        public static void SetQualityLevel(int index)
        {
            _level = index;
        }

        public static int GetQualityLevel()
        {
            return _level;
        }
    }

    public enum LocationServiceStatus
    {
        Stopped,
        Initializing,
        Running,
        Failed
    }

    public struct LocationInfo
    {
        public float latitude { get; set; }
        public float longitude { get; set; }
        public double timestamp { get; set; }
    }

    /// <summary>
    /// Starts initialising; it runs once a fix has come, and fails on a device without location.
    /// </summary>
    public sealed class LocationService
    {
        public LocationServiceStatus status { get; private set; }
        public LocationInfo lastData { get; private set; }

        public void Start()
        {
            status = !SystemInfo.supportsLocationService ? LocationServiceStatus.Failed
                : lastData.timestamp > 0 ? LocationServiceStatus.Running : LocationServiceStatus.Initializing;
        }

        public void Stop()
        {
            status = LocationServiceStatus.Stopped;
        }

        internal void Fix(float latitude, float longitude)
        {
            lastData = new LocationInfo { latitude = latitude, longitude = longitude, timestamp = Time.time + 1 };
            if (status == LocationServiceStatus.Initializing)
                status = LocationServiceStatus.Running;
        }
    }

    /// <summary>
    /// Readings set through SetHeading show up whether or not enabled is set or location has
    /// started. In Unity, trueHeading stays invalid until location updates have been started.
    /// </summary>
    public sealed class Compass
    {
        public bool enabled { get; set; }
        public double timestamp { get; internal set; }
        public float trueHeading { get; internal set; }
        public float magneticHeading { get; internal set; }
    }

    public sealed class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude { get; internal set; }
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        public static Vector3 acceleration { get; set; }
        public static Vector3 mousePosition { get; set; }
        public static LocationService location { get; private set; }
        public static Compass compass { get; private set; }
        public static Gyroscope gyro { get; private set; }
        /// <summary>
        /// This always returns a new empty array, so touchCount is always 0. Unity reports the
        /// touches currently on the screen.
        /// </summary>
        public static Touch[] touches { get { return new Touch[0]; } }
        public static int touchCount { get { return touches.Length; } }

        static Input()
        {
            Reset();
        }

        internal static void Reset()
        {
            acceleration = Vector3.zero;
            mousePosition = Vector3.zero;
            location = new LocationService();
            compass = new Compass();
            gyro = new Gyroscope { attitude = Quaternion.identity };
        }

        /// <summary>
        /// A fix from the device's GPS.
        /// </summary>
        public static void SetLocation(float latitude, float longitude)
        {
            location.Fix(latitude, longitude);
        }

        /// <summary>
        /// A reading of the device's compass, in degrees from north.
        /// </summary>
        public static void SetHeading(float degrees)
        {
            compass.trueHeading = degrees;
            compass.magneticHeading = degrees;
            compass.timestamp = Time.time + 1;
        }

        public static void SetAttitude(Quaternion attitude)
        {
            gyro.attitude = attitude;
        }
    }
}
