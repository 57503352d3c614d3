/*
 * Sets up each scene on Awake. It registers the scene's GPS anchor and range with
 * GpsPositionManager, then spawns the UI prefab chosen by screen size, the player and any listed
 * extra prefabs. It then wires the UI's joysticks, pointer area, minimap and compass images into
 * the player's controllers. The player starts at the fixed PlayerPosition or, when in location
 * with a GPS reading, at that point offset by the device's metric distance from the anchor and
 * snapped to the NavMesh. The instance belongs to one scene; OnDestroy removes the language
 * subscription and stops the location sensor it started.
 */
using System.Collections.Generic;
using ZenteNo.Gps;
using ZenteNo.Localization;
using ZenteNo.UI.Controllers;
using ZenteNo.CameraRotator;
using ZenteNo.Helpers;
using ZenteNo.Movement;
using ZenteNo.UI;
using ZenteNo.UI.Prefabs;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ZenteNo.Core
{
    /// <summary>
    /// SimulatePosition computes paths with this object's NavMeshAgent, so the component must
    /// exist.
    /// </summary>
    [RequireComponent(typeof(NavMeshAgent))]
    [DisallowMultipleComponent]
    public class SceneManager : MonoBehaviour
    {
        #region Fields
        static SceneManager _instance;
        public LanguageElement SceneTitle;
        public float SceneRange;
        public MinimapController Minimap;
        public CompassController Compass;
        /// <summary>
        /// Geographic anchor of the scene. In CalculateNewPosition, PlayerPosition is the scene
        /// point that matches this anchor.
        /// </summary>
        public GpsPosition Position = new GpsPosition();
        public Vector3 PlayerPosition;
        /// <summary>
        /// GetSceneUi appends the GetDeviceScreenFormat suffix to the UI prefab name.
        /// </summary>
        public string PlayerPrefab = "ZenteNoPlayer", SceneUiPrefab = "SceneUI";
        public List<string> SecenePrefabs;
        private GameObject _sceneUi, _player;
        private SceneUiElements _sceneUiElements;
        /// <summary>
        /// Assigned only when the GPS start path runs, so OnDestroy stops location only if it was
        /// started here.
        /// </summary>
        SensorsManager _sensors;
        #endregion Fields

        #region Properties
        public static SceneManager Instance
        {
            // Nothing is created on demand. This is null until a scene's Awake runs and again
            // after that manager is destroyed.
            get { return _instance; }
        }
        #endregion Properties

        #region Monobehaviours
        void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
                Initialize();
            }
            else if (_instance != this)
            {
                Destroy(gameObject);
            }
        }
        #endregion Monobehaviours

        #region Methods
        void Initialize()
        {
            // Runs before GetPlayer, whose start position reads GpsPositionManager.InLocation. The
            // UI and the player are fetched before the Set* steps because those steps read
            // _sceneUiElements and _player.
            GpsPositionManager.Instance.SetScenePosition(Position, transform.position, SceneRange);
            GetSceneUi();
            GetPlayer();
            GetScenePrefabs();
            TranslationManager.Instance.LanguageChenged += SetSceneTitle;
            SetSceneTitle();
            SetPlayerMovementControls();
            SetPlayerCameraControls();
            SetMinimapController();
            SetCompassController();
        }

        #region UI
        void GetSceneUi()
        {
            // Yields "SceneUI" on phones and "SceneUIFull" on larger screens.
            _sceneUi = SinglePrefabInstance.GetPrefab(SceneUiPrefab + GetDeviceScreenFormat());

            if (_sceneUi == null)
                return;

            _sceneUiElements = _sceneUi.GetComponent<SceneUiElements>();
        }
        #endregion UI

        #region Player
        void GetPlayer()
        {
            _player = SinglePrefabInstance.GetPrefab(PlayerPrefab);

            if (_player == null)
                return;

            _player.transform.position = SetStartPositionUsesGPS();
        }

        Vector3 SetStartPositionUsesGPS()
        {
            // Falls back to PlayerPosition when not in location or when the location read gives no
            // position.
            if (!GpsPositionManager.InLocation)
                return PlayerPosition;

            _sensors = SensorsManager.Instance;
            _sensors.StartLocation();
            var gpsPosition = new GpsPosition(_sensors.GetLocationData());

            if (gpsPosition.IsNull())
                return PlayerPosition;

            var newPosition = CalculateNewPosition(gpsPosition, PlayerPosition);
            return SimulatePosition(newPosition);
        }

        Vector3 SimulatePosition(Vector3 pos)
        {
            var agent = GetComponent<NavMeshAgent>();
            var navMeshPath = new NavMeshPath();
            // The path runs from this object's position to pos. Its last corner is where the path
            // ends on the NavMesh, which may differ from pos itself.
            agent.CalculatePath(pos, navMeshPath);

            // Takes the last path corner; with no path found, corners is empty and the fixed
            // PlayerPosition is used.
            if (navMeshPath.corners.Length == 0)
                return PlayerPosition;
            return navMeshPath.corners[navMeshPath.corners.Length - 1];
        }

        /// <summary>
        /// Offsets the scene point by metric distances along each axis; north goes to -x and east
        /// to +z, as in GpsPositionManager.
        /// </summary>
        Vector3 CalculateNewPosition(GpsPosition actualPosition, Vector3 scenePointPosition)
        {
            // For example, a device 100 m north and 50 m east of the anchor gives x =
            // PlayerPosition.x - 100 and z = PlayerPosition.z + 50, with y unchanged.
            return new Vector3
            {
                x = scenePointPosition.x - CalculateHorizontalDistance(actualPosition, Position),
                y = scenePointPosition.y,
                z = scenePointPosition.z + CalculateVerticalDistance(actualPosition, Position)
            };
        }

        float CalculateHorizontalDistance( GpsPosition gpsPosition, GpsPosition sceneGpsPosition)
        {
            // The point takes the device's latitude and the scene's longitude, so the distance
            // covers only the north-south gap. It is positive when the device is north of the
            // anchor or level with it, negative when south.
            var newPosition = new GpsPosition(gpsPosition.Latitude, sceneGpsPosition.Longitude);
            var distance = GpsPositionManager.CalculateDistance(sceneGpsPosition, newPosition);
            
            int multiplier = CheckLatitude(gpsPosition, sceneGpsPosition);

            return distance * multiplier;
        }

        float CalculateVerticalDistance( GpsPosition gpsPosition, GpsPosition sceneGpsPosition )
        {
            // The point takes the scene's latitude and the device's longitude, so only the
            // east-west gap is measured. It is positive when the device is east of the anchor or
            // level with it.
            var newPosition = new GpsPosition(sceneGpsPosition.Latitude, gpsPosition.Longitude);
            var distance = GpsPositionManager.CalculateDistance(sceneGpsPosition, newPosition);

            int multiplier = CheckLongitude(gpsPosition, sceneGpsPosition);

            return distance * multiplier;
        }

        short CheckLatitude(GpsPosition gpsPosition, GpsPosition sceneGpsPosition)
        {
            // A tie returns +1, which does no harm because the distance is then 0. The short
            // result widens to int at the caller.
            return (short)(gpsPosition.Latitude < sceneGpsPosition.Latitude ? -1 : 1);
        }

        short CheckLongitude(GpsPosition gpsPosition, GpsPosition sceneGpsPosition)
        {
            return (short)(gpsPosition.Longitude < sceneGpsPosition.Longitude ? -1 : 1);
        }
        #endregion Player

        #region Scene Prefabs
        void GetScenePrefabs()
        {
            // Each listed name is spawned through SinglePrefabInstance.GetPrefab.
            foreach (var prefab in SecenePrefabs)
            {
                SinglePrefabInstance.GetPrefab(prefab);
            }
        }
        #endregion Scene Prefabs

        #region UI Elements
        void SetSceneTitle()
        {
            // The guard matters because this also runs from the LanguageChenged event, whenever
            // the language changes.
            if (_sceneUiElements == null || _sceneUiElements.SceneTitle == null) return;
            _sceneUiElements.SceneTitle.text = TranslationManager.Instance.GetTranslation(SceneTitle);
        }

        void SetPlayerMovementControls()
        {
            if (_player == null || _sceneUiElements == null) return;

            var movementController = _player.GetComponent<MovementController>();

            if (movementController == null)
                return;

            // The joystick is assigned even when no PointerArea exists; the pointer triggers are
            // added only if one does.
            movementController.MovementJoystick = _sceneUiElements.MovementJoystick;

            if (_sceneUiElements.PointerArea == null)
                return;

            EventHelper.AddEventTrigger(movementController.OnPointerDown, _sceneUiElements.PointerArea, EventTriggerType.PointerDown);
            EventHelper.AddEventTrigger(movementController.OnPointerUp, _sceneUiElements.PointerArea, EventTriggerType.PointerUp);
        }

        void SetPlayerCameraControls()
        {
            if (_player == null || _sceneUiElements == null) return;

            var cameraRotator = _player.GetComponent<CameraRotatorController>();

            if (cameraRotator == null)
                return;

            cameraRotator.CameraJoystick = _sceneUiElements.ViewJoystick;

            if (_sceneUiElements.PointerArea == null)
            return;

            // Pointer down, drag and pointer up on the shared PointerArea all go to the camera
            // rotator, alongside the movement triggers added earlier.
            EventHelper.AddEventTrigger(cameraRotator.OnPointerDown, _sceneUiElements.PointerArea, EventTriggerType.PointerDown);
            EventHelper.AddEventTrigger(cameraRotator.OnDrag, _sceneUiElements.PointerArea, EventTriggerType.Drag);
            EventHelper.AddEventTrigger(cameraRotator.OnPointerUp, _sceneUiElements.PointerArea, EventTriggerType.PointerUp);

        }

        void SetMinimapController()
        {
            if (Minimap == null || _sceneUiElements == null) return;
            // The minimap images are set even without a player; the player and its camera are
            // assigned only if a player exists.
            Minimap.MinimapImage = _sceneUiElements.MinimapImage;
            Minimap.MinimapPlayerIcon = _sceneUiElements.MinimapPlayerIcon;

            if (_player == null)
                return;

            Minimap.Player = _player;
            Minimap.PlayerCamera = _player.GetComponentInChildren<Camera>();
        }

        void SetCompassController()
        {
            if (Compass == null || _sceneUiElements == null) return;
            Compass.CompassImage = _sceneUiElements.CompassImage;

            if (_player == null)
                return;

            // Uses the first Camera found on the player or its children.
            Compass.PlayerCamera = _player.GetComponentInChildren<Camera>();
        }
        #endregion UI Elements

        void OnDestroy()
        {
            // Unsubscribing stops the language event from calling into this destroyed object.
            TranslationManager.Instance.LanguageChenged -= SetSceneTitle;
            if (_sensors != null)
                _sensors.StopLocation();
            // The reference is cleared only when it points at this object, so the next scene's
            // manager can take its place.
            if (_instance == this)
                _instance = null;
        }

        /// <summary>
        /// Screen diagonal in inches; below 7.5 is treated as a phone. A dpi of 0 (unknown) also
        /// counts as a phone.
        /// </summary>
        public static string GetDeviceScreenFormat()
        {
            // For example, 1080x1920 at 420 dpi gives about 2203 / 420 ≈ 5.2 inches and an empty
            // suffix, while 2048x1536 at 264 dpi gives 2560 / 264 ≈ 9.7 inches and "Full".
            var diagonalInches = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / Screen.dpi;

            if (diagonalInches < 7.5f || Screen.dpi == 0)
                return string.Empty;

            return "Full";
        }

        public static float GetMinimapFormatScale()
        {
            // Uses the same diagonal test as GetDeviceScreenFormat, so the minimap scale matches
            // the chosen UI layout. The two thresholds need to stay equal.
            var diagonalInches = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / Screen.dpi;
            if (diagonalInches < 7.5f || Screen.dpi == 0)
                return 1.225877f; //Phone
            return 0.9323456f; //Tablet
        }

        public static string GetDeviceOptionWindow(string prefabName)
        {
            // Only "OptionsWindow" gets the suffix, for example "OptionsWindowFull" on a large
            // screen. Any other name is returned unchanged.
            if (prefabName == "OptionsWindow")
                return "OptionsWindow" + GetDeviceScreenFormat();
            return prefabName;
        }
        #endregion Methods
    }
}
