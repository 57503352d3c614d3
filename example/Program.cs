// The start: it does the engine host's part for the scripts. It adds the prefabs and levels that the
// scripts load by name (each with only the components and fields the scripts read), loads the first
// level and runs the frame loop on the visitor's input lines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using SceneImporter;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZenteNo.AI;
using ZenteNo.CameraRotator;
using ZenteNo.Clipping;
using ZenteNo.Core;
using ZenteNo.Form;
using ZenteNo.Gps;
using ZenteNo.Interaction;
using ZenteNo.Localization;
using ZenteNo.Localization.UI;
using ZenteNo.Movement;
using ZenteNo.Quality;
using ZenteNo.UI;
using ZenteNo.UI.Controllers;
using ZenteNo.UI.Options;
using ZenteNo.UI.Popups;
using ZenteNo.UI.Prefabs;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// The same name registers the location level in AddLevels and is the importer's
        /// SceneToLoad in the "Loading" level, so the importer's target is always a level that
        /// exists.
        /// </summary>
        public const string LocationLevel = "MarketSquare";
        /// <summary>
        /// LoactionRange and SceneManager each get a new GpsPosition built from these two values,
        /// so neither holds this shared instance.
        /// </summary>
        public static readonly GpsPosition LocationGps = new GpsPosition(50.0617f, 19.9373f);

        /// <summary>
        /// Example.exe [LEVEL] [DATA_FOLDER] [SERVER_URL], then input lines on standard input.
        /// </summary>
        public static void Main(string[] args)
        {
            // Without a second argument the data folder is "ZenteNo" under the system temp path.
            // CreateDirectory does nothing when the folder already exists, so a folder kept from
            // an earlier run is used as it is.
            var dataFolder = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "ZenteNo");
            Directory.CreateDirectory(dataFolder);
            // Setup runs before any level is loaded, so the prefabs and levels it registers exist
            // when a level is asked for by name. The default URL uses the port AppServer listens
            // on when it is started without --port.
            Setup(dataFolder, args.Length > 2 ? args[2] : "http://127.0.0.1:8765/");
            // Without arguments the run starts at "Splash", whose SceneRedirect moves on to
            // "Locations" (see AddLevels).
            Application.LoadLevel(args.Length > 0 ? args[0] : "Splash");
            Host.Run(Console.In);
        }

        /// <summary>
        /// A phone with every sensor, the prefabs and the levels.
        /// </summary>
        public static void Setup(string dataFolder, string serverUrl)
        {
            Application.persistentDataPath = dataFolder;
            Application.systemLanguage = SystemLanguage.English;
            Screen.width = 1080;
            Screen.height = 1920;
            Screen.dpi = 441;
            SystemInfo.supportsGyroscope = true;
            SystemInfo.supportsLocationService = true;
            SystemInfo.supportsAccelerometer = true;
            // The server replacement's own certificate is trusted, as on a phone that has it installed.
            var trusted = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "server.pfx"), "").GetCertHashString();
            // The callback is set on ServicePointManager, so it applies to every HTTPS request in
            // the process. A certificate with no policy errors passes. Any other certificate
            // passes only if its hash string equals the one read from data/server.pfx, and a null
            // certificate fails.
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) =>
                errors == SslPolicyErrors.None || certificate != null && certificate.GetCertHashString() == trusted;
            AddPrefabs(serverUrl);
            AddLevels();
        }

        static void AddPrefabs(string serverUrl)
        {
            // The ApplicationManager is taken with GetComponent after AnalyticsManager is added,
            // so this relies on that add also leaving an ApplicationManager on the object.
            Host.AddResource("ApplicationManager", go =>
            {
                var manager = go.AddComponent<AnalyticsManager>().GetComponent<ApplicationManager>();
                manager.Version = "1.0";
                manager.DefaultLanguage = "English";
                manager.AppServerUrl = serverUrl;
                manager.OauthKey = "demo-key";
                manager.RatePopupDelay = 60;
                manager.IapPopupDelay = 120;
                // Movement and CameraRotator hold the same values as the out-of-location pair
                // below. In location, the choice is Automatic movement with the Gyroscope, which
                // Setup reports as supported.
                manager.Movement = MovementType.Joystick;
                manager.CameraRotator = CameraRotatorType.Swipe;
                manager.InLocationMovement = MovementType.Automatic;
                manager.OutOfLocationMovement = MovementType.Joystick;
                manager.InLocationCameraRotator = CameraRotatorType.Gyroscope;
                manager.OutOfLocationCameraRotator = CameraRotatorType.Swipe;
            });
            // The two scene UI prefabs differ only in scale: 1 or 1.5 on x and y, with z kept at
            // 1.
            Host.AddResource("SceneUI", go => SceneUi(go, 1));
            Host.AddResource("SceneUIFull", go => SceneUi(go, 1.5f));
            Host.AddResource("ZenteNoPlayer", Player);
            // All three info window names share one builder, so they give identical objects.
            Host.AddResource("InfoWindow", InfoWindow);
            Host.AddResource("InfoWindowFull", InfoWindow);
            Host.AddResource("InfoWindowFullTablet", InfoWindow);
            Host.AddResource("RatePopup", go =>
            {
                var rate = go.AddComponent<RateSubmit>();
                rate.EmptyInfo = new LanguageElement("Please rate both the scene and the interface.", "rate_empty");
                rate.ThanksInfo = new LanguageElement("Thank you for your rating!", "rate_thanks");
                go.AddComponent<SinglePrefabInstance>();
            });
            Host.AddResource("InAppPurchasePopup", go =>
            {
                var popup = go.AddComponent<InAppPurchaseWindowShow>();
                // The buy and thanks windows are children of the popup. The e-mail input below
                // sits in the thanks window, not in the popup root.
                popup.InAppPurchaseWindow = Ui("BuyWindow", go);
                popup.ThanksWindow = Ui("ThanksWindow", go);
                var form = go.AddComponent<Form>();
                form.Fields = new List<FormElement> { Field("Email", "IapEmail", popup.ThanksWindow, Validator.Email) };
                form.InvalidEmailInfo = new LanguageElement("Please enter a valid e-mail address.", "form_email_invalid");
                form.ThanksInfo = new LanguageElement("Thank you! We will send you the story by e-mail.", "iap_thanks");
                go.AddComponent<SinglePrefabInstance>();
            });
            Host.AddResource("OptionsWindow", OptionsWindow);
            Host.AddResource("OptionsWindowFull", OptionsWindow);
            // Alert.Show finds this instance through SinglePrefabInstance.GetPrefab("Alert") and
            // writes to its Message, so Message has to be set here.
            Host.AddResource("Alert", go =>
            {
                go.AddComponent<Alert>().Message = Ui("AlertMessage", go).AddComponent<Text>();
                go.AddComponent<SinglePrefabInstance>();
            });
        }

        static void SceneUi(GameObject go, float scale)
        {
            go.transform.localScale = new Vector3(scale, scale, 1);
            var ui = go.AddComponent<SceneUiElements>();
            ui.SceneTitle = Ui("SceneTitle", go).AddComponent<Text>();
            // With the 1080-wide screen set in Setup, x = 250 and x = 830 are each 250 from their
            // edge, so the two sticks mirror each other.
            ui.MovementJoystick = Joystick("MovementJoystick", go, new Vector3(250, 250, 0));
            ui.ViewJoystick = Joystick("ViewJoystick", go, new Vector3(830, 250, 0));
            ui.PointerArea = Ui("PointerArea", go).AddComponent<EventTrigger>();
            ui.MinimapImage = Ui("Minimap", go).AddComponent<Image>();
            ui.MinimapPlayerIcon = Ui("MinimapPlayerIcon", go).AddComponent<Image>();
            ui.CompassImage = Ui("CompassImage", go).AddComponent<Image>();
            // This button opens the "OptionsWindow" prefab registered in AddPrefabs.
            Ui("OptionsButton", go).AddComponent<InitializeSinglePrefabInstance>().PrefabName = "OptionsWindow";
        }

        /// <summary>
        /// The knob's name comes from the stick's: "MovementJoystick" gives "MovementKnob". The
        /// casts to RectTransform hold because Ui creates every object with a RectTransform. The
        /// base is 200 by 200 and the knob 60 by 60.
        /// </summary>
        static ZenteNo.UI.Joystick Joystick(string name, GameObject parent, Vector3 position)
        {
            var stick = Ui(name, parent);
            stick.transform.localPosition = position;
            ((RectTransform)stick.transform).sizeDelta = new Vector2(200, 200);
            var joystick = stick.AddComponent<ZenteNo.UI.Joystick>();
            joystick.JoystickRectTransform = (RectTransform)Ui(name.Replace("Joystick", "Knob"), stick).transform;
            joystick.JoystickRectTransform.sizeDelta = new Vector2(60, 60);
            return joystick;
        }

        static void Player(GameObject go)
        {
            var movement = go.AddComponent<MovementController>();
            movement.CharacterController = go.AddComponent<CharacterController>();
            movement.NavMeshAgent = go.AddComponent<NavMeshAgent>();
            movement.Speed = 2;
            var cameraObject = new GameObject("PlayerCamera");
            // The camera is a child of the player, 1.7 above its origin, so it moves with the
            // player.
            cameraObject.transform.SetParent(go.transform);
            cameraObject.transform.localPosition = new Vector3(0, 1.7f, 0);
            movement.PlayerCamera = cameraObject.AddComponent<Camera>();
            cameraObject.AddComponent<LookAtInfo>().PlayerCamera = movement.PlayerCamera;
            var clipping = cameraObject.AddComponent<LayersClippingDistance>();
            // The array has 32 entries, and only index 0 gets a distance (300). The other 31 stay
            // 0.
            clipping.ClippingDistances = new float[32];
            clipping.ClippingDistances[0] = 300;
            var effects = cameraObject.AddComponent<GameObjectQuality>();
            // Components has two entries, the clipping component and a null. Each of the four fold
            // rows below holds two flags, as many as Components has entries.
            effects.Components = new MonoBehaviour[] { clipping, null };
            effects.QualityFolds = QualityFolds(new[] { false, false }, new[] { true, false }, new[] { true, false }, new[] { true, false });
            // The rotator sits on the player object but shares the MovementController's camera, as
            // do LookAtInfo and the compass and minimap controllers.
            go.AddComponent<CameraRotatorController>().PlayerCamera = movement.PlayerCamera;
        }

        static void InfoWindow(GameObject go)
        {
            var window = go.AddComponent<InfoWindow>();
            // The hierarchy is Panel with Header (holding MainImage), Content (holding Title and
            // Description) and Footer (holding icon, text and three share buttons).
            window.PanelContainer = Ui("Panel", go);
            window.HeaderContainer = Ui("Header", window.PanelContainer);
            window.MainImage = Ui("MainImage", window.HeaderContainer).AddComponent<CoverImage>();
            window.ContentLayout = Ui("Content", window.PanelContainer).AddComponent<LayoutElement>();
            // ContentLayout is a LayoutElement, so Title and Description hang from its GameObject.
            window.Title = Ui("Title", window.ContentLayout.gameObject).AddComponent<Text>();
            window.Title.gameObject.AddComponent<TextTransform>();
            window.Description = Ui("Description", window.ContentLayout.gameObject).AddComponent<Text>();
            window.FooterContainer = Ui("Footer", window.PanelContainer);
            window.FooterIcon = Ui("FooterIcon", window.FooterContainer).AddComponent<Image>();
            window.FooterText = Ui("FooterText", window.FooterContainer).AddComponent<Text>();
            window.FacebookButton = Ui("FacebookButton", window.FooterContainer).AddComponent<OpenUrl>();
            window.GooglePlusButton = Ui("GooglePlusButton", window.FooterContainer).AddComponent<OpenUrl>();
            window.TwitterButton = Ui("TwitterButton", window.FooterContainer).AddComponent<OpenUrl>();
            go.AddComponent<SinglePrefabInstance>();
        }

        /// <summary>
        /// The menu of four option rows, a panel of choices for each, and the PickupButton that marks
        /// the chosen ones. Closing it (DeleteOptions) hides the window, which OptionsButton toggles.
        /// </summary>
        static void OptionsWindow(GameObject go)
        {
            var delete = go.AddComponent<DeleteOptions>();
            delete.ScrollRectArea = Ui("ScrollArea", go);
            delete.ScrollRectArea.AddComponent<ScrollRect>();
            delete.ScrollRectArea.AddComponent<RestartScrollRect>();
            // Menu is the window object itself, not the "Menu" object made below inside the scroll
            // area.
            delete.Menu = go;
            var menu = Ui("Menu", delete.ScrollRectArea);
            var pickup = go.AddComponent<PickupButton>();
            // The On and Off images are made once here. Option hands the same two to every button
            // of every panel.
            pickup.On = Ui("OnImage", go).AddComponent<Image>();
            pickup.On.sprite = new Sprite("On");
            pickup.Off = Ui("OffImage", go).AddComponent<Image>();
            pickup.Off.sprite = new Sprite("Off");
            delete.Language = Ui("LanguagePanel", delete.ScrollRectArea);
            // The language keys are all null, so Option adds no TextTranslation to these two
            // button labels. "English" and "Polski" are always shown as written.
            pickup.PickupLanguageArray = Option(menu, delete.Language, pickup, "Language", "option_language",
                new[] { "English", "Polish" }, new[] { "English", "Polski" }, new string[2]);
            delete.Movement = Ui("MovementPanel", delete.ScrollRectArea);
            // The values are what OptionValue holds, and the labels are what the visitor sees.
            // "Accelerometer" is shown as "Tilt". The three arrays line up by index.
            pickup.PickupMovementArray = Option(menu, delete.Movement, pickup, "MovementByName", "option_movement",
                new[] { "Joystick", "Accelerometer", "Automatic" }, new[] { "Joystick", "Tilt", "Automatic" },
                new[] { "movement_joystick", "movement_accelerometer", "movement_automatic" });
            delete.Quality = Ui("QualityPanel", delete.ScrollRectArea);
            pickup.PickupQualityArray = Option(menu, delete.Quality, pickup, "QualityByName", "option_quality",
                new[] { "Fastest", "Normal", "Good", "Fantastic" }, new[] { "Fastest", "Normal", "Good", "Fantastic" },
                new[] { "quality_fastest", "quality_normal", "quality_good", "quality_fantastic" });
            delete.View = Ui("ViewPanel", delete.ScrollRectArea);
            pickup.PickupLookingArray = Option(menu, delete.View, pickup, "CameraRotatorByName", "option_view",
                new[] { "Gyroscope", "Swipe", "Joystick" }, new[] { "Gyroscope", "Swipe", "Joystick" },
                new[] { "view_gyroscope", "view_swipe", "view_joystick" });
            go.AddComponent<SinglePrefabInstance>();
        }

        /// <summary>
        /// A SelectOption row (named after its property, e.g. "MovementByNameOption") that shows its
        /// panel on a tap, and the panel's buttons (e.g. "MovementByName_Joystick"), each with an
        /// OptionValue and a label.
        /// </summary>
        static PickupButtonActivator[] Option(GameObject menu, GameObject panel, PickupButton pickup, string property, string key,
            string[] values, string[] labels, string[] keys)
        {
            // Rows are named after the property, e.g. "QualityByNameOption" inside the shared
            // menu.
            var row = Ui(property + "Option", menu);
            Ui("Label", row).AddComponent<Text>().gameObject.AddComponent<TextTranslation>().TranslationKey = key;
            var tap = new EventTrigger.Entry();
            // Tapping the row calls SetActive(true) on its panel through a persistent listener,
            // which is how each panel is opened.
            tap.callback.AddPersistentListener(panel, "SetActive", true);
            row.AddComponent<EventTrigger>().triggers.Add(tap);
            var select = row.AddComponent<SelectOption>();
            // SelectOption is given the property name as a string, e.g. "MovementByName".
            // ValueText is created just below.
            select.ApplicationDataProperty = property;
            select.ValueText = Ui(property + "Value", row).AddComponent<Text>();
            select.Options = new List<OptionListElement>();
            // One button is made per value. The labels and keys arrays need at least as many
            // entries as values, or the loop throws IndexOutOfRangeException.
            var buttons = new PickupButtonActivator[values.Length];
            for (var i = 0; i < values.Length; i++)
            {
                select.Options.Add(new OptionListElement(labels[i], values[i], keys[i]));
                var button = Ui(property + "_" + values[i], panel);
                button.AddComponent<Image>();
                button.AddComponent<OptionValue>().Value = values[i];
                var label = Ui("Label", button).AddComponent<Text>();
                label.text = labels[i];
                // A null key leaves the label untranslated with its literal text.
                if (keys[i] != null)
                    label.gameObject.AddComponent<TextTranslation>().TranslationKey = keys[i];
                // Each button shares the pickup's On and Off images and the row's ValueText. It
                // keeps its own label as DestinationValue.
                buttons[i] = button.AddComponent<PickupButtonActivator>();
                buttons[i].On = pickup.On;
                buttons[i].Off = pickup.Off;
                buttons[i].Value = select.ValueText;
                buttons[i].DestinationValue = label;
            }
            return buttons;
        }

        static void AddLevels()
        {
            Host.AddLevel("Splash", () =>
            {
                // After a Delay of 2, Splash redirects to "Locations".
                var redirect = new GameObject("Splash").AddComponent<SceneRedirect>();
                redirect.SceneName = "Locations";
                redirect.Delay = 2;
            });
            Host.AddLevel("Locations", () =>
            {
                // The range is 500 around the same point as the location level's SceneManager,
                // whose SceneRange is also 500.
                var range = new GameObject("LocationRange").AddComponent<LoactionRange>();
                range.Position = new GpsPosition(LocationGps.Latitude, LocationGps.Longitude);
                range.Range = 500;
                new GameObject("Loading", typeof(RectTransform)).AddComponent<SceneChange>().SceneName = ApplicationScenes.Loading;
                var proposal = new GameObject("ProposeLocationForm", typeof(RectTransform));
                var form = proposal.AddComponent<Form>();
                form.Fields = new List<FormElement>();
                // Each of the seven fields is an input named after its key under the form object.
                // Only "Email" is checked; the other six accept any text.
                foreach (var key in new[] { "Name", "Email", "LocationCountry", "LocationCity", "LocationAddress", "LocationName", "LocationDescription" })
                    form.Fields.Add(Field(key, key, proposal, key == "Email" ? Validator.Email : Validator.None));
                form.InvalidEmailInfo = new LanguageElement("Please enter a valid e-mail address.", "form_email_invalid");
                form.ThanksInfo = new LanguageElement("Thank you! Your proposal has been sent.", "form_thanks");
                new GameObject("StoryButton", typeof(RectTransform)).AddComponent<StoryButtonDestroyer>();
                // The options button here uses InitializeSinglePrefabInstanceOptions, while the
                // scene UI's button uses InitializeSinglePrefabInstance. Both name the same
                // "OptionsWindow" prefab.
                new GameObject("OptionsButton", typeof(RectTransform)).AddComponent<InitializeSinglePrefabInstanceOptions>().PrefabName = "OptionsWindow";
            });
            Host.AddLevel("Loading", () =>
            {
                var importer = new GameObject("Importer").AddComponent<ImporterGetList>();
                importer.SceneToLoad = LocationLevel;
                // The cast holds because the progress bar is created with a RectTransform.
                importer.RectProgress = (RectTransform)new GameObject("ProgressBar", typeof(RectTransform)).transform;
            });
            Host.AddLevel(LocationLevel, Location);
        }

        static void Location()
        {
            var tower = new GameObject("Tower");
            tower.transform.position = new Vector3(0, 10, 10);
            // The box is 20 high on an object placed 10 up, so it spans from the ground to 20 if
            // the collider is centred on its object.
            tower.AddComponent<BoxCollider>().size = new Vector3(4, 20, 4);
            var fountain = new GameObject("Fountain");
            var trees = new GameObject("Trees");
            var quality = new GameObject("QualityObjects").AddComponent<SceneQuality>();
            quality.ObjectElements = new List<GameObject> { fountain, trees };
            // There are four rows of two flags, one flag for each of the two objects in
            // ObjectElements (fountain and trees).
            quality.QualityFolds = QualityFolds(new[] { true, false }, new[] { true, false }, new[] { true, true }, new[] { true, true });

            var manager = new GameObject("SceneManager");
            var scene = manager.AddComponent<SceneManager>();
            scene.SceneTitle = new LanguageElement("Market Square", "scene_title");
            scene.SceneRange = 500;
            scene.Position = new GpsPosition(LocationGps.Latitude, LocationGps.Longitude);
            // The player starts 20 from the tower along z, about 22.4 counting the tower's height
            // of 10. Either way this is under the tower's ViewMaxDistance of 25 and the
            // MaxDistance of 30.
            scene.PlayerPosition = new Vector3(0, 0, -10);
            // The prefab list is empty, not null.
            scene.SecenePrefabs = new List<string>();
            scene.Minimap = new GameObject("MinimapController").AddComponent<MinimapController>();
            scene.Compass = new GameObject("CompassController").AddComponent<CompassController>();
            var info = manager.AddComponent<SceneInfoManager>();
            info.MaxDistance = 30;
            info.InfoElements = new List<SceneInfoElement>
            {
                new SceneInfoElement
                {
                    Object = tower,
                    ViewMinDistance = 0,
                    ViewMaxDistance = 25,
                    Image = new Sprite("TowerImage"),
                    Title = new LanguageElement("Town Hall Tower", "info_tower_title"),
                    Description = new LanguageElement("The tower is all that is left of the old town hall.", "info_tower_description"),
                    FooterText = new LanguageElement("Open daily", "info_tower_footer"),
                    Facebook = "https://facebook.example/tower"
                }
            };

            var characters = new GameObject("Characters");
            // All characters are created under an inactive root. That root is handed to
            // AIStartController at the end of this method.
            characters.SetActive(false);
            var walker = Child("Walker", characters).AddComponent<AIMovePath>();
            walker.DefaultAnimation = "walk";
            walker.DefaultStandAnimation = "idle";
            // The walker has three points. The second lets it stand for Time 2 playing "look". The
            // third plays "run" at Speed 3 instead of the default action and speed.
            walker.InfoElements = new List<AIMovePathElement>
            {
                new AIMovePathElement { Position = new Vector3(5, 0, 0) },
                new AIMovePathElement { Position = new Vector3(5, 0, 5), CanStand = true, Time = 2, AnimationStand = "look" },
                new AIMovePathElement { Position = new Vector3(0, 0, 5), DefaultAction = false, AnimationAction = "run", IsDefaultSpeed = false, Speed = 3 }
            };
            var wanderer = Child("Wanderer", characters).AddComponent<AIMoveRandom>();
            // The transform and StartPosition are set to the same point, (-5, 0, 0). Random moves
            // use a radius of 4 around it, with stands lasting between 1 and 3.
            wanderer.transform.position = new Vector3(-5, 0, 0);
            wanderer.StartPosition = new Vector3(-5, 0, 0);
            wanderer.RadiusCenter = 4;
            wanderer.RangeTimeStandStart = 1;
            wanderer.RangeTimeStandEnd = 3;
            wanderer.MoveAnimation = "walk";
            wanderer.StandAnimation = "idle";
            // The waypoint list is a separate object the guide reads through
            // GameObjectInfoElement. Its first waypoint allows standing and looks at the tower.
            var waypoints = new GameObject("Waypoints").AddComponent<AIWaypointList>();
            waypoints.InfoElements = new List<AIWaypoint>
            {
                new AIWaypoint { Position = new Vector3(10, 0, 10), CanStand = true, LookAt = tower },
                new AIWaypoint { Position = new Vector3(-10, 0, 10) }
            };
            var guide = Child("Guide", characters).AddComponent<AIMoveRandomWaypoint>();
            guide.GameObjectInfoElement = waypoints;
            // Besides the two shared waypoints, the guide has one waypoint of its own at (0, 0,
            // 20).
            guide.InfoElements = new List<AIWaypoint> { new AIWaypoint { Position = new Vector3(0, 0, 20) } };
            guide.RangeTimeStandStart = 1;
            guide.RangeTimeStandEnd = 2;
            guide.MoveAnimation = "walk";
            guide.StandAnimation = "idle";
            new GameObject("CharactersStart").AddComponent<AIStartController>().Characters = characters;
        }

        /// <summary>
        /// One QualityStruct is made per row, in order, each with its own List&lt;bool&gt; copy of
        /// that row. QualityFolds(new[] { true, false }, new[] { true, true }) gives two structs.
        /// </summary>
        static List<QualityStruct> QualityFolds(params bool[][] rows)
        {
            var folds = new List<QualityStruct>();
            foreach (var row in rows)
                folds.Add(new QualityStruct { QualityFold = new List<bool>(row) });
            return folds;
        }

        static FormElement Field(string key, string name, GameObject parent, Validator validator)
        {
            // The input object is named by name, while Key is what GetFormData uses. In the
            // purchase popup these differ ("IapEmail" versus "Email").
            return new FormElement { Key = key, Input = Ui(name, parent).AddComponent<InputField>(), Validator = validator };
        }

        /// <summary>
        /// Child makes a plain Transform, while Ui adds a RectTransform. The RectTransform casts in
        /// Joystick and in the Loading level rely on Ui.
        /// </summary>
        static GameObject Child(string name, GameObject parent)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go;
        }

        static GameObject Ui(string name, GameObject parent)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform);
            return go;
        }
    }
}
