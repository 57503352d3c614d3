/*
 * Holds the user's stored preferences and one-time flags as a lazily created singleton, written
 * with BinaryFormatter to a file under Application.persistentDataPath. Reading Instance runs
 * Initialize, which first obtains the ApplicationManager, whose inspector values feed SetDefaults,
 * and then either loads the file or builds defaults. Movement and camera-rotator settings keep two
 * values each, one for the in-location case and one for elsewhere, and
 * GpsPositionManager.InLocation picks between them on every read and write. Property setters raise
 * DataChanged only when a value changes; the public flag fields raise nothing. The static Save
 * writes to disk, and ApplicationManager calls it.
 */
using System;
using System.IO;
using ZenteNo.Connection;
using ZenteNo.Gps;
using ZenteNo.Localization;
using ZenteNo.Quality;
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.Events;
using ZenteNo.CameraRotator;
using ZenteNo.Helpers;
using ZenteNo.Movement;
using ConnectionManager = ZenteNo.Connection.ConnectionManager;

namespace ZenteNo.Core
{
    [Serializable]
    class ApplicationData : ISerializable
    {
        /// <summary>
        /// Listeners get no arguments, so they re-read whichever properties they need after a
        /// change.
        /// </summary>
        public delegate void SimpleTrigger();
        public event SimpleTrigger DataChanged;

        #region Fields
        /// <summary>
        /// Appended straight to Application.persistentDataPath, so the leading slash supplies the
        /// path separator.
        /// </summary>
        const string ApplicationDataFile = "/prefs.dat";
        /// <summary>
        /// Assigned only in Initialize; Save serializes whatever this holds at the time.
        /// </summary>
        static ApplicationData _instance;
        /// <summary>
        /// Must be set before SetDefaults runs, because SetDefaults copies its default movement and
        /// rotator types from here.
        /// </summary>
        static ApplicationManager _applicationManager;
        string _language;
        /// <summary>
        /// Each pair holds one value for play at the real location and one for play elsewhere; see
        /// Movement and CameraRotator.
        /// </summary>
        MovementType _inLocationMovement, _outLocationMovement;
        CameraRotatorType _inLocationCameraRotator, _outLocationCameraRotator;
        QualityType _quality;
        /// <summary>
        /// Writing these fields raises no DataChanged. RateShowed is neither written by
        /// GetObjectData nor read back, so it is false after every load.
        /// </summary>
        public bool RateShowed, RateSubmited, IapShowed, IapBuyed, AutoQualitySetted, AccelerometerSetted,
            GyroscopeSetted, SwipeSetted, GpsActiveSetted, GpsWaitSetted, GpsInActiveSetted, StoryModeSetted, SettingsSetted, JoystickSetted;
        bool _iapSubmited;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Leaves every field at its type default, so callers follow it with SetDefaults.
        /// </summary>
        ApplicationData()
        {
        }

        /// <summary>
        /// BinaryFormatter calls this to deserialize. Defaults are applied first, so any key absent
        /// from the file keeps its default value. Keys the switch does not know are ignored.
        /// </summary>
        ApplicationData(SerializationInfo info, StreamingContext context)
        {
            SetDefaults();

            // An empty record leaves the defaults untouched.
            if (info.MemberCount < 1)
                return;

            foreach (var element in info)
            {
                switch (element.Name)
                {
                    case "Language":
                        _language = (string)element.Value;
                        break;
                    case "MovementIn":
                        // GetObjectData stores enums as int, so each is unboxed as int before the
                        // enum cast. A stored number that names no member still casts without
                        // error.
                        _inLocationMovement = (MovementType)(int)element.Value;
                        break;
                    case "MovementOut":
                        _outLocationMovement = (MovementType)(int)element.Value;
                        break;
                    case "CameraRotatorIn":
                        _inLocationCameraRotator = (CameraRotatorType)(int)element.Value;
                        break;
                    case "CameraRotatorOut":
                        _outLocationCameraRotator = (CameraRotatorType)(int)element.Value;
                        break;
                    case "Quality":
                        _quality = (QualityType)(int)element.Value;
                        break;
                    case "RateSubmited":
                        RateSubmited = (bool)element.Value;
                        break;
                    case "IapShowed":
                        IapShowed = (bool)element.Value;
                        break;
                    case "IapBuyed":
                        IapBuyed = (bool)element.Value;
                        break;
                    case "IapSubmited":
                        _iapSubmited = (bool)element.Value;
                        break;
                    case "AutoQualitySetted":
                        AutoQualitySetted = (bool)element.Value;
                        break;
                    case "AccelerometerSetted":
                        AccelerometerSetted = (bool)element.Value;
                        break;
                    case "GyroscopeSetted":
                        GyroscopeSetted = (bool)element.Value;
                        break;
                    case "SwipeSetted":
                        SwipeSetted = (bool)element.Value;
                        break;
                    case "GpsActiveSetted":
                        GpsActiveSetted = (bool)element.Value;
                        break;
                    case "GpsWaitSetted":
                        GpsWaitSetted = (bool)element.Value;
                        break;
                    case "GpsInActiveSetted":
                        GpsInActiveSetted = (bool)element.Value;
                        break;
                    case "StoryModeSetted":
                        StoryModeSetted = (bool)element.Value;
                        break;
                    case "SettingsSetted":
                        SettingsSetted = (bool)element.Value;
                        break;
                    case "JoystickSetted":
                        JoystickSetted = (bool)element.Value;
                        break;
                }
            }
        }
        #endregion Constructors

        #region Properties
        public static ApplicationData Instance
        {
            get
            {
                Initialize();
                return _instance;
            }
        }

        public string Language 
        {
            get 
            { 
                return _language; 
            }
            set
            {
                // The first assignment, made while no language is stored, is silent. For example,
                // null then "English" stores the value without an event, while "English" then
                // "French" raises DataChanged once.
                if (string.IsNullOrEmpty(_language))
                {
                    _language = value;
                    return;
                }

                if (_language == value)
                    return;

                _language = value;
                OnDataChanged();
            }
        }

        public MovementType Movement
        {
            get
            {
                // The slot is chosen at the moment of the call. Setting a value while in location
                // changes only _inLocationMovement and leaves the out-of-location choice as it
                // was.
                return GpsPositionManager.InLocation ? _inLocationMovement : _outLocationMovement;
            }
            set
            {
                if (GpsPositionManager.InLocation)
                {
                    if (_inLocationMovement == value)
                        return;

                    _inLocationMovement = value;
                    OnDataChanged();
                }
                else
                {
                    if (_outLocationMovement == value)
                        return;

                    _outLocationMovement = value;
                    OnDataChanged();
                }
            }
        }

        public string MovementByName
        {
            get
            {
                return Movement.ToString();
            }
            set
            {
                // Enum.Parse is case-sensitive here and throws ArgumentException for a name that
                // is not a MovementType member, before Movement is touched.
                Movement = (MovementType)Enum.Parse(typeof(MovementType), value);
            }
        }

        public CameraRotatorType CameraRotator
        {
            get
            {
                return GpsPositionManager.InLocation ? _inLocationCameraRotator : _outLocationCameraRotator;
            }
            set
            {
                if (GpsPositionManager.InLocation)
                {
                    if (_inLocationCameraRotator == value)
                        return;

                    _inLocationCameraRotator = value;
                    OnDataChanged();
                }
                else
                {
                    if (_outLocationCameraRotator == value)
                        return;

                    _outLocationCameraRotator = value;
                    OnDataChanged();
                }
            }
        }

        public string CameraRotatorByName
        {
            get
            {
                return CameraRotator.ToString();
            }
            set
            {
                // Same parsing rule as MovementByName; the parsed value goes through the
                // CameraRotator setter, so it lands in the slot for the current location state.
                CameraRotator = (CameraRotatorType)Enum.Parse(typeof(CameraRotatorType), value);
            }
        }

        public QualityType Quality
        {
            get
            {
                return _quality;
            }
            set
            {
                if (_quality == value)
                    return;

                _quality = value;
                OnDataChanged();
            }
        }

        public string QualityByName
        {
            get
            {
                // Reads the field directly, which gives the same value as Quality.
                return _quality.ToString();
            }
            set
            {
                Quality = (QualityType)Enum.Parse(typeof(QualityType), value);
            }
        }

        public bool IapSubmited
        {
            get
            {
                return _iapSubmited;
            }
            set
            {
                // Any assignment of true raises DataChanged, even when the flag was already true.
                // Assigning false changes the value silently.
                _iapSubmited = value;

                if (_iapSubmited)
                    OnDataChanged();
            }
        }
        #endregion Properties
        
        #region Methods
        /// <summary>
        /// Does nothing once _instance exists. The manager is fetched first because SetDefaults,
        /// reached through both branches below, reads from it.
        /// </summary>
        public static void Initialize()
        {
            if (_instance != null)
                return;

            _applicationManager = ApplicationManager.Instance;

            // The manager's Awake has loaded the data already when this call started the manager.
            if (_instance != null)
                return;

            // Without a saved file, defaults are built in memory. Nothing is written until Save
            // runs.
            if (File.Exists(Application.persistentDataPath + ApplicationDataFile))
            {
                //Load
                _instance = Load();
            }
            else
            {
                _instance = new ApplicationData();
                _instance.SetDefaults();
            }
        }

        static ApplicationData Load()
        {
            BinaryFormatter bf = new BinaryFormatter();
            // The binder limits which types the stream may name. Save uses a formatter without it.
            bf.Binder = new ApplicationDataBinder();
            FileStream file = File.Open(Application.persistentDataPath + ApplicationDataFile, FileMode.Open);

            ApplicationData data;
            // Any deserialization failure, including a type the binder rejects or an unreadable
            // file, yields a fresh default instance instead of an exception. The stream is closed
            // in every case.
            try
            {
                data = (ApplicationData) bf.Deserialize(file);
            }
            catch
            {
                data = new ApplicationData();
                data.SetDefaults();
            }
            finally
            {
                file.Close();
            }

            return data;
        }

        public static void Save()
        {
            //Save
            BinaryFormatter bf = new BinaryFormatter();
            // File.Create truncates any existing file, so the whole record is rewritten from
            // _instance through GetObjectData.
            FileStream file = File.Create(Application.persistentDataPath + ApplicationDataFile);
            bf.Serialize(file, _instance);
            file.Close();
        }

        void SetDefaults()
        {
            // Only movement, rotators and language get defaults here. _quality and the flags keep
            // whatever they already hold.
            _inLocationMovement = _applicationManager.InLocationMovement;
            _outLocationMovement = _applicationManager.OutOfLocationMovement;
            _inLocationCameraRotator = _applicationManager.InLocationCameraRotator;
            _outLocationCameraRotator = _applicationManager.OutOfLocationCameraRotator;
            // Stores the enum member name of the device's system language, such as "English".
            _language = Application.systemLanguage.ToString();
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These keys must match the case labels in the deserialization constructor. Renaming a
            // key makes saved files fall back to the default for that value.
            info.AddValue("Language", _language);
            info.AddValue("MovementIn", (int)_inLocationMovement);
            info.AddValue("MovementOut", (int)_outLocationMovement);
            info.AddValue("CameraRotatorIn", (int)_inLocationCameraRotator);
            info.AddValue("CameraRotatorOut", (int)_outLocationCameraRotator);
            info.AddValue("Quality", (int)_quality);
            info.AddValue("RateSubmited", RateSubmited);
            info.AddValue("IapShowed", IapShowed);
            info.AddValue("IapBuyed", IapBuyed);
            info.AddValue("IapSubmited", _iapSubmited);
            info.AddValue("AutoQualitySetted", AutoQualitySetted);
            info.AddValue("AccelerometerSetted", AccelerometerSetted);
            info.AddValue("GyroscopeSetted", GyroscopeSetted);
            info.AddValue("SwipeSetted", SwipeSetted);
            info.AddValue("GpsActiveSetted", GpsActiveSetted);
            info.AddValue("GpsWaitSetted", GpsWaitSetted);
            info.AddValue("GpsInActiveSetted", GpsInActiveSetted);
            info.AddValue("StoryModeSetted", StoryModeSetted);
            info.AddValue("SettingsSetted", SettingsSetted);
            info.AddValue("JoystickSetted", JoystickSetted);
        }

        void OnDataChanged()
        {
            // The null check covers the case where nothing has subscribed.
            if (DataChanged != null)
                DataChanged();
        }
        #endregion Methods

        /// <summary>
        /// Used only by Load. It resolves the ApplicationData type name and throws for every other
        /// name, which Load turns into defaults.
        /// </summary>
        sealed class ApplicationDataBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(ApplicationData).FullName)
                    return typeof(ApplicationData);

                throw new SerializationException("Unexpected type in application data: " + typeName);
            }
        }
    }
}
