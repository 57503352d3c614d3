/*
 * Checks the player's movers in the location level: the on-screen joystick, tilt while the pointer
 * area is held, and GPS walking with its falls back to the joystick. Tests choose the mover
 * through ApplicationData.Instance.MovementByName or the controller, then feed input through Do
 * commands or Input.SetLocation. They advance frames or wait before reading the player's position
 * or the NavMeshAgent's destination. LoadInLocation sets the static InLocation flag before the
 * level loads and runs its first frame. Fix offsets the scene's configured GPS position, so the
 * expected scene metres follow from North and East.
 */
using UnityEngine;
using ZenteNo.Core;
using ZenteNo.Gps;
using ZenteNo.Movement;
using ZenteNo.UI;
using Xunit;

namespace ZenteNo.Tests
{
    /// <summary>
    /// Issue 7: the player's movers in the location level, driven by the pointer and the device.
    /// </summary>
    public class MovementTests : EngineTest
    {
        // A thousandth of a degree of latitude, and of longitude at the scene's latitude, in metres.
        const float North = 111.32f, East = 71.43f;

        /// <summary>
        /// Looked up by name on each use, so the test fails if the player is no longer active.
        /// </summary>
        static GameObject Player { get { return Find("ZenteNoPlayer"); } }

        /// <summary>
        /// A tolerance of 0 asks for the exact position.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual, float tolerance)
        {
            Assert.True(Vector3.Distance(expected, actual) <= tolerance, "expected " + expected + ", got " + actual);
        }

        static void LoadInLocation()
        {
            GpsPositionManager.InLocation = true;
            Load(Example.Program.LocationLevel);
        }

        /// <summary>
        /// Offsets are in degrees: 0.001 north comes out as North metres in the scene.
        /// </summary>
        static void Fix(float north, float east)
        {
            Input.SetLocation(Example.Program.LocationGps.Latitude + north, Example.Program.LocationGps.Longitude + east);
        }

        [Fact]
        public void JoystickEasesThePointerIntoItsPositionAndBackToZero()
        {
            Load(Example.Program.LocationLevel);
            var stick = Find<Joystick>("MovementJoystick");
            // A 35-pixel drag right and down leaves JoystickPosition at zero until time passes.
            Do("down MovementJoystick 250 250", "drag MovementJoystick 285 215");
            Assert.Equal(Vector2.zero, stick.JoystickPosition);
            Do("wait 0.5");
            // After 0.5 seconds the stick has eased to (0.5, -0.5), with the knob at the drag
            // offset (35, -35), which is half of the 70-pixel reach.
            Assert.Equal(new Vector2(0.5f, -0.5f), stick.JoystickPosition);
            Assert.Equal(new Vector2(35, -35), stick.JoystickRectTransform.anchoredPosition);
            // Released, the stick eases back: partway after 0.2 seconds and exactly zero after 0.5
            // seconds in all.
            Do("up MovementJoystick 285 215", "wait 0.2");
            Assert.InRange(stick.JoystickPosition.x, 0.01f, 0.49f);
            Do("wait 0.3");
            Assert.Equal(Vector2.zero, stick.JoystickPosition);
            Assert.Equal(Vector2.zero, stick.JoystickRectTransform.anchoredPosition);
        }

        [Fact]
        public void JoystickClampsEachAxisToOne()
        {
            Load(Example.Program.LocationLevel);
            var stick = Find<Joystick>("MovementJoystick");
            // A drag far outside clamps each axis on its own, giving the corner (1, -1) rather
            // than a unit-length diagonal, with the knob stopping at 70 pixels on each axis.
            Do("down MovementJoystick 250 250", "wait 0.5", "drag MovementJoystick 600 -100");
            Assert.Equal(new Vector2(1, -1), stick.JoystickPosition);
            Assert.Equal(new Vector2(70, -70), stick.JoystickRectTransform.anchoredPosition);
            Do("drag MovementJoystick -100 600");
            Assert.Equal(new Vector2(-1, 1), stick.JoystickPosition);
        }

        [Fact]
        public void JoystickMovementWalksAlongTheCameraFacing()
        {
            Load(Example.Program.LocationLevel);
            // Yaw 90 turns the camera's forward to +x, and a 70-pixel drag up pushes the stick
            // fully forward.
            Find("PlayerCamera").transform.eulerAngles = new Vector3(0, 90, 0);
            Do("down MovementJoystick 250 250", "drag MovementJoystick 250 320", "wait 1");
            // Speed 2 along +x (the camera's facing) while the stick eases in over half a second.
            Near(new Vector3(1.75f, 0, -10), Player.transform.position, 0.1f);
        }

        [Fact]
        public void TiltMovesThePlayerWhileThePointerAreaIsHeld()
        {
            Load(Example.Program.LocationLevel);
            ApplicationData.Instance.MovementByName = "Accelerometer";
            Find("PlayerCamera").transform.eulerAngles = new Vector3(0, 180, 0);
            // With the camera at yaw 180 and the accelerometer mover, tilt alone leaves the player
            // exactly at the start.
            Do("tilt 0 0 -1", "wait 0.5");
            Near(new Vector3(0, 0, -10), Player.transform.position, 0);
            // Holding the pointer area lets the tilt move the player along -z, the camera's
            // facing, by 1.5 to 3 units in one second.
            Do("down PointerArea 540 960", "wait 1");
            var held = Player.transform.position;
            Assert.Equal(0, held.x, 3);
            Assert.InRange(held.z, -13f, -11.5f);
            // After release the player glides on by 0.05 to 0.5, then stands still through the
            // next half second.
            Do("up PointerArea 540 960", "wait 0.5");
            var glided = Player.transform.position.z;
            Assert.InRange(glided, held.z - 0.5f, held.z - 0.05f);
            Do("wait 0.5");
            Assert.Equal(glided, Player.transform.position.z);
        }

        [Fact]
        public void GpsMovementWalksToTheFixInTheScene()
        {
            LoadInLocation();
            // Loading in the location enables the agent and starts the location service, which
            // stays Initializing until a fix comes.
            Assert.True(Player.GetComponent<NavMeshAgent>().enabled);
            Assert.Equal(LocationServiceStatus.Initializing, Input.location.status);
            Fix(0.0002f, 0);
            Do("wait 8");
            // North of the scene's GPS position is -x in the scene.
            Near(new Vector3(-2 * North / 10, 0, 0), Player.transform.position, 0.3f);
            // Leaving the level removes the mover, and the location service goes off.
            Load("Splash");
            Assert.Equal(LocationServiceStatus.Stopped, Input.location.status);
        }

        [Fact]
        public void GpsFixesNorthAndEastMapToSceneMetres()
        {
            LoadInLocation();
            var agent = Player.GetComponent<NavMeshAgent>();
            // 0.001 degrees north and east gives -North on x and +East on z, and the opposite fix
            // gives the mirrored point, each within 1 metre.
            Fix(0.001f, 0.001f);
            Host.Frame(0.02f);
            Near(new Vector3(-North, 0, East), agent.destination, 1);
            Fix(-0.001f, -0.001f);
            Host.Frame(0.02f);
            Near(new Vector3(North, 0, -East), agent.destination, 1);
        }

        [Fact]
        public void GpsFixOutOfTheSceneRangeFallsBackToTheDefaultMovement()
        {
            LoadInLocation();
            // About 557 m north, beyond the scene's 500 m.
            Fix(0.005f, 0);
            Host.Frame(0.02f);
            // The out-of-range fix switches the name to Joystick, shows the joystick and disables
            // the agent, and the player then stays exactly where it was.
            Assert.Equal("Joystick", ApplicationData.Instance.MovementByName);
            Assert.True(Find("MovementJoystick").activeSelf);
            Assert.False(Player.GetComponent<NavMeshAgent>().enabled);
            Do("wait 1");
            Near(new Vector3(0, 0, -10), Player.transform.position, 0);
            // Positioning restarts: chosen again, the same fix is checked again.
            ApplicationData.Instance.MovementByName = "Automatic";
            Host.Frame(0.02f);
            Assert.Equal("Joystick", ApplicationData.Instance.MovementByName);
        }

        [Fact]
        public void GpsFallsBackWhenTheServiceInitialisesTooLongOrFails()
        {
            // Load runs the first frame; the 32nd frame without a fix falls back.
            LoadInLocation();
            // These 30 frames follow the load's own frame, which makes 31 frames without a fix and
            // still Automatic; the next frame, the 32nd, falls back.
            for (var frame = 0; frame < 30; frame++)
                Host.Frame(0.02f);
            Assert.Equal("Automatic", ApplicationData.Instance.MovementByName);
            Host.Frame(0.02f);
            Assert.Equal("Joystick", ApplicationData.Instance.MovementByName);

            // The device reports the service failed.
            Do("device location off");
            // The service is started again after the device turned it off, so choosing Automatic
            // falls back on the next frame.
            Input.location.Start();
            ApplicationData.Instance.MovementByName = "Automatic";
            Host.Frame(0.02f);
            Assert.Equal("Joystick", ApplicationData.Instance.MovementByName);
        }

        [Fact]
        public void SwitchingMoversRemovesTheOldOneAndShowsTheJoystickOnlyForJoystickMovement()
        {
            Load(Example.Program.LocationLevel);
            var data = ApplicationData.Instance;
            Assert.True(Find("MovementJoystick").activeSelf);
            // Choosing Accelerometer removes the joystick at once, with no frame, and the held
            // tilt moves the player forward within 0.2 seconds.
            data.MovementByName = "Accelerometer";
            Assert.Null(GameObject.Find("MovementJoystick"));
            Do("tilt 0 0 -1", "down PointerArea 540 960", "wait 0.2");
            Assert.True(Player.transform.position.z > -10);

            // The tilt's ramp ends with its object at the end of the frame: the player stops.
            data.MovementByName = "Joystick";
            Host.Frame(0.02f);
            var moved = Player.transform.position;
            Do("wait 0.5");
            Assert.Equal(moved, Player.transform.position);
            Assert.True(Find("MovementJoystick").activeSelf);

            // Automatic disables the CharacterController, enables the agent and starts the
            // service, and going back to Joystick stops the service and swaps the components back.
            data.MovementByName = "Automatic";
            Assert.Null(GameObject.Find("MovementJoystick"));
            Assert.False(Player.GetComponent<CharacterController>().enabled);
            Assert.True(Player.GetComponent<NavMeshAgent>().enabled);
            Assert.Equal(LocationServiceStatus.Initializing, Input.location.status);

            data.MovementByName = "Joystick";
            Assert.Equal(LocationServiceStatus.Stopped, Input.location.status);
            Assert.False(Player.GetComponent<NavMeshAgent>().enabled);
            Assert.True(Player.GetComponent<CharacterController>().enabled);

            // Setting the controller's type directly writes the matching name back into
            // ApplicationData and removes the joystick the same way.
            Player.GetComponent<MovementController>().MovementControllerType = MovementType.Accelerometer;
            Assert.Equal("Accelerometer", data.MovementByName);
            Assert.Null(GameObject.Find("MovementJoystick"));
        }
    }
}
