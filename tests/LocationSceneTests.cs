/*
 * Drives the location level through the engine host and checks its scene setup, the minimap and
 * compass, the look-at info windows and a few small UI helpers. Each test loads the level and
 * moves time on with Host.Wait, Host.Frame or the wait command. It acts through commands passed to
 * Do or by setting transforms directly, then looks up active objects by name. Turn and DrawLine
 * prepare state for the tests. AssertTowerWindow checks the tower's title, texts, image, footer
 * and button visibility, so the small, full and tablet windows are held to the same content.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenteNo.CameraRotator;
using ZenteNo.Core;
using ZenteNo.Interaction;
using ZenteNo.Movement;
using ZenteNo.UI;
using ZenteNo.UI.Prefabs;
using Xunit;

namespace ZenteNo.Tests
{
    public class LocationSceneTests : EngineTest
    {
        const string Level = Example.Program.LocationLevel;

        /// <summary>
        /// Sets only the camera's yaw, with pitch and roll at zero, so a test can point the view at
        /// or away from the tower without moving the player.
        /// </summary>
        static void Turn(float yaw)
        {
            Find("PlayerCamera").transform.eulerAngles = new Vector3(0, yaw, 0);
        }

        /// <summary>
        /// Builds a bare Line on a new RectTransform outside any canvas, with weight 2 and the
        /// given scale and size. The caller runs a frame and then reads the returned rect to see
        /// how the Line adjusted it.
        /// </summary>
        static RectTransform DrawLine(LineType type, Vector3 scale, Vector2 size)
        {
            var line = new GameObject("line", typeof(RectTransform)).AddComponent<Line>();
            line.Type = type;
            line.LineWeight = 2;
            line.transform.localScale = scale;
            ((RectTransform)line.transform).sizeDelta = size;
            return (RectTransform)line.transform;
        }

        /// <summary>
        /// Find fails the test when the named window is not active, so each call also checks which
        /// window variant is up.
        /// </summary>
        static void AssertTowerWindow(string name)
        {
            var window = Find<InfoWindow>(name);
            Assert.Equal(1, window.Alpha);
            Assert.Equal("TOWN HALL TOWER", window.Title.text);
            Assert.Equal("The tower is all that is left of the old town hall.", window.Description.text);
            Assert.Equal("TowerImage", window.MainImage.sprite.name);
            Assert.Equal("Open daily", window.FooterText.text);
            Assert.True(window.FooterText.gameObject.activeSelf);
            Assert.False(window.FooterIcon.gameObject.activeSelf);
            Assert.True(window.FacebookButton.gameObject.activeSelf);
            Assert.False(window.TwitterButton.gameObject.activeSelf);
            Assert.False(window.GooglePlusButton.gameObject.activeSelf);
        }

        [Fact]
        public void SceneSetUpPlacesThePlayerShowsTheTitleAndWiresTheControls()
        {
            Load(Level);
            // Without a raised Screen.dpi the level takes SceneUI; the large-screen test checks
            // the other branch.
            Assert.Null(GameObject.Find("SceneUIFull"));
            var ui = Find<SceneUiElements>("SceneUI");
            var player = Find("ZenteNoPlayer");
            Assert.Equal(new Vector3(0, 0, -10), player.transform.position);
            Assert.Equal("Market Square", ui.SceneTitle.text);
            // The title changes as soon as the language is set, with no frame in between.
            ApplicationData.Instance.Language = "Polish";
            Assert.Equal("Rynek Główny", ui.SceneTitle.text);

            // The controllers hold the very joystick objects of the chosen UI, not separate ones.
            Assert.Same(ui.MovementJoystick, player.GetComponent<MovementController>().MovementJoystick);
            Assert.Same(ui.ViewJoystick, player.GetComponent<CameraRotatorController>().CameraJoystick);
            Assert.Equal(5, ui.PointerArea.triggers.Count);
            // A press and a drag of 216 pixels to the left on the pointer area turn the camera to
            // a yaw of 1 degree, compared to three places.
            Do("down PointerArea 540 960", "drag PointerArea 324 960");
            Assert.Equal(1, Find("PlayerCamera").transform.eulerAngles.y, 3);
        }

        [Fact]
        public void InTheLocationThePlayerStartsWhereItsGpsFixMaps()
        {
            // 100 m north (-x) and east (+z) from PlayerPosition; GPS movement counts from (0, 0, 0).
            Do("gps 50.0626 19.9387");
            // Locations is loaded with a frame so the fix is taken. The location level is then
            // loaded without one, so the position is read as placed on load, before any movement.
            Load("Locations");
            Application.LoadLevel(Level);
            // The fix's offset (-100, 0, 100) added to the start point (0, 0, -10) gives about
            // (-100, 0, 90).
            var position = Find("ZenteNoPlayer").transform.position;
            Assert.InRange(position.x, -101, -99);
            Assert.InRange(position.z, 89, 91);
            Assert.Equal(0, position.y);
            Host.Frame(0.02f);
            // After one frame the agent's destination carries the same offset from the origin,
            // about (-100, 0, 100), so it is 10 further along z than the placed position.
            var destination = Find<NavMeshAgent>("ZenteNoPlayer").destination;
            Assert.InRange(destination.x, -101, -99);
            Assert.InRange(destination.z, 99, 101);
        }

        [Fact]
        public void MinimapAndCompassFollowThePlayerAndTheCamera()
        {
            Load(Level);
            Turn(30);
            // Pressing at 250, 320 holds the stick off centre for a second, so the player walks
            // along the yaw-30 forward (sin 30, 0, cos 30) and both x and z grow from the start.
            Do("down MovementJoystick 250 320", "wait 1", "up MovementJoystick 250 320", "wait 1");
            var position = Find("ZenteNoPlayer").transform.position;
            Assert.True(position.x > 0.5f && position.z > -9);
            var map = Find<Image>("Minimap").rectTransform.anchoredPosition;
            // The minimap image moves opposite the player, with x taken from x and y from z,
            // scaled by one factor.
            Assert.Equal(-position.x * 1.225877f, map.x, 3);
            Assert.Equal(-position.z * 1.225877f, map.y, 3);
            // The player icon turns by minus the yaw: 360 - 30 = 330.
            Assert.Equal(330, Find<Image>("MinimapPlayerIcon").rectTransform.eulerAngles.z, 2);
            // Yaw 30 from east (+z) towards south (+x) is the heading 120.
            Assert.Equal(120, Find<Image>("CompassImage").rectTransform.eulerAngles.z, 2);
        }

        [Fact]
        public void LookedAtObjectShowsItsInfoWindowUntilTheHideDelayHasPassed()
        {
            Load(Level);
            // Looking at the tower from the start point for 1.1 seconds brings its window up at
            // full alpha.
            Host.Wait(1.1f);
            AssertTowerWindow("InfoWindow");
            // Once the camera turns away, the window is still at full alpha after 4.5 seconds and
            // is gone 2 seconds later.
            Turn(180);
            Host.Wait(4.5f);
            Assert.Equal(1, Find<InfoWindow>("InfoWindow").Alpha);
            Host.Wait(2);
            Assert.Null(GameObject.Find("InfoWindow"));
        }

        [Fact]
        public void ObjectWithoutElementOrOutOfItsRangeShowsNoWindow()
        {
            // LoadLevel without Load's frame lets the player be moved before the level's first
            // update.
            Application.LoadLevel(Level);
            var player = Find("ZenteNoPlayer");
            // At z = -19 the player is 9 further back than the start point, and no window opens
            // there.
            player.transform.position = new Vector3(0, 0, -19);
            Host.Wait(1.1f);
            Assert.Null(GameObject.Find("InfoWindow"));
            player.transform.position = new Vector3(0, 0, -10);
            Host.Wait(1.1f);
            AssertTowerWindow("InfoWindow");

            // A 10 by 4 by 1 box at the origin stands in the line of sight, and after 6.2 seconds
            // the open window has closed.
            var wall = new GameObject("Wall");
            wall.transform.position = new Vector3(0, 2, 0);
            wall.AddComponent<BoxCollider>().size = new Vector3(10, 4, 1);
            Host.Wait(6.2f);
            Assert.Null(GameObject.Find("InfoWindow"));
            // Deactivating the wall clears the view, and the window opens again after the same 1.1
            // seconds.
            wall.SetActive(false);
            Host.Wait(1.1f);
            AssertTowerWindow("InfoWindow");
        }

        [Fact]
        public void FullScreenWindowStaysUpAndShowSmallRebuildsTheWindow()
        {
            Load(Level);
            Host.Wait(1.1f);
            // ShowFull replaces InfoWindow with InfoWindowFull showing the same content.
            Do("call InfoWindow InfoWindow ShowFull", "wait 1.1");
            Assert.Null(GameObject.Find("InfoWindow"));
            AssertTowerWindow("InfoWindowFull");
            // Turned away for 7 seconds, longer than the small window survives, the full window
            // stays open.
            Turn(180);
            Host.Wait(7);
            AssertTowerWindow("InfoWindowFull");

            // ShowSmall goes back to InfoWindow, and with the camera still turned away the window
            // closes within 5 seconds.
            Do("call InfoWindowFull InfoWindow ShowSmall", "wait 1.1");
            Assert.Null(GameObject.Find("InfoWindowFull"));
            AssertTowerWindow("InfoWindow");
            Host.Wait(5);
            Assert.Null(GameObject.Find("InfoWindow"));
        }

        [Fact]
        public void OpenOptionsMenuHidesTheWindow()
        {
            Load(Level);
            Host.Wait(1.1f);
            // PrefabSetActiveSwitch toggles the options menu: the first call opens it, and while
            // the static OptionsMenuActive flag is set no info window is shown.
            Do("call OptionsButton InitializeSinglePrefabInstance PrefabSetActiveSwitch true", "wait 0.5");
            Assert.True(InitializeSinglePrefabInstance.OptionsMenuActive);
            Assert.Null(GameObject.Find("InfoWindow"));

            // The same call switches the menu off, and the window returns after the usual 1.1
            // seconds.
            Do("call OptionsButton InitializeSinglePrefabInstance PrefabSetActiveSwitch true", "wait 1.1");
            AssertTowerWindow("InfoWindow");
        }

        [Fact]
        public void LargeScreenTakesTheFullSceneUiAndTheTabletWindow()
        {
            // At 200 dpi the level takes SceneUIFull, uses another minimap factor, and ShowFull
            // opens InfoWindowFullTablet.
            Screen.dpi = 200;
            Load(Level);
            Assert.Null(GameObject.Find("SceneUI"));
            Assert.Equal("Market Square", Find<SceneUiElements>("SceneUIFull").SceneTitle.text);
            // With the player at z = -10, the minimap's y is 10 times this screen's factor.
            Assert.Equal(10 * 0.9323456f, Find<Image>("Minimap").rectTransform.anchoredPosition.y, 3);
            Host.Wait(1.1f);
            Do("call InfoWindow InfoWindow ShowFull", "wait 1.1");
            Assert.Null(GameObject.Find("InfoWindowFull"));
            AssertTowerWindow("InfoWindowFullTablet");
        }

        [Fact]
        public void SmallUiPartsOpenUrlsDrawLinesClipLayersAndKeepOneInstance()
        {
            Load(Level);
            Host.Wait(1.1f);
            // The OpenURL call is checked through the line the engine prints to the captured log.
            Do("call FacebookButton OpenUrl GoToUrl");
            Assert.Contains("OpenURL: https://facebook.example/tower", Log);

            // The camera gets a cull distance for each of the 32 layers, with layer 0 culled at
            // 300.
            var distances = Find<Camera>("PlayerCamera").layerCullDistances;
            Assert.Equal(32, distances.Length);
            Assert.Equal(300, distances[0]);

            var horizontal = DrawLine(LineType.Horizontal, new Vector3(0.5f, 0.25f, 1), new Vector2(100, 10));
            var vertical = DrawLine(LineType.Vertical, new Vector3(0.25f, 0.25f, 1), new Vector2(10, 100));
            Host.Frame(0.02f);
            // The thin side becomes 8, which is the weight 2 over the 0.25 scale on that axis,
            // while the long side stays 100.
            Assert.Equal(new Vector2(100, 8), horizontal.sizeDelta);
            Assert.Equal(new Vector2(8, 100), vertical.sizeDelta);
            Assert.Equal(0.5f, horizontal.GetComponent<Image>().color.a, 4);
            Assert.Equal(0.5f, vertical.GetComponent<Image>().color.a, 4);

            // PrefabSetActive opens the options window, and GetPrefab returns that same instance
            // while it exists.
            Do("call OptionsButton InitializeSinglePrefabInstance PrefabSetActive true");
            var options = Find("OptionsWindow");
            Assert.Same(options, SinglePrefabInstance.GetPrefab("OptionsWindow"));
            Do("call OptionsWindow SinglePrefabInstance DestroyThis", "wait 0.02");
            // After DestroyThis and one frame, Unity's overloaded == reports the destroyed object
            // as null, and GetPrefab then builds a new instance instead of returning it.
            Assert.True(options == null);
            var again = SinglePrefabInstance.GetPrefab("OptionsWindow");
            Assert.True(again != null && !ReferenceEquals(again, options));
        }
    }
}
