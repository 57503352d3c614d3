/*
 * Checks how the player's view in the location level turns under each camera rotator. The
 * gyroscope follows the device attitude, the compass corrects the heading once per interval,
 * swipes turn and fling the view, the joystick turns it at a set rate, and pitch is clamped. Tests
 * feed sensor values, pointer events and waits through Do commands, then read PlayerCamera's
 * transform. The last tests switch rotators and movement modes. They check that pointer handlers,
 * the gyroscope, the compass, the location service and the sleep timeout follow those switches.
 */
using UnityEngine;
using ZenteNo.CameraRotator;
using ZenteNo.Core;
using ZenteNo.Gps;
using Xunit;

namespace ZenteNo.Tests
{
    /// <summary>
    /// Issue 8: the player's view in the location level, turned by the device and the pointer.
    /// </summary>
    public class CameraTests : EngineTest
    {
        // The device held upright; lying flat, face up, is the identity.
        const string Upright = "gyro 0.7071068 0 0 0.7071068";

        static Transform View { get { return Find("PlayerCamera").transform; } }

        static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) <= 0.01f, "expected " + expected + ", got " + actual);
        }

        static void Angle(float expected, float actual, float tolerance = 0.05f)
        {
            // Wraps the difference into -180 to 180 so angles on either side of 0 or 360 compare.
            // For example, expected -2.19 and actual 357.81 give (360 % 360 + 540) % 360 - 180 =
            // 0. Adding 540 keeps C#'s signed remainder positive.
            var difference = ((actual - expected) % 360 + 540) % 360 - 180;
            Assert.True(Mathf.Abs(difference) <= tolerance, "expected " + expected + "°, got " + actual + "°");
        }

        static void LoadAtTheScene()
        {
            Load(Example.Program.LocationLevel);
            Input.SetLocation(Example.Program.LocationGps.Latitude, Example.Program.LocationGps.Longitude);
        }

        [Fact]
        public void GyroscopeViewFollowsTheDeviceAttitude()
        {
            Load(Example.Program.LocationLevel);
            ApplicationData.Instance.CameraRotatorByName = "Gyroscope";
            // Choosing the gyroscope switches the sensor on and keeps the screen from sleeping.
            Assert.True(Input.gyro.enabled);
            Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
            Do("wait 0.02");
            // At the default, flat attitude the view looks straight down. Upright, it looks ahead
            // and keeps the world's up.
            Near(new Vector3(0, -1, 0), View.forward);
            Do(Upright, "wait 0.02");
            Near(Vector3.forward, View.forward);
            Near(Vector3.up, View.rotation * Vector3.up);
            // Joystick movement leaves the compass off.
            Assert.False(Input.compass.enabled);
        }

        [Fact]
        public void GyroscopeViewDoesNothingWithoutAGyroscope()
        {
            Load(Example.Program.LocationLevel);
            Do("device gyroscope off");
            ApplicationData.Instance.CameraRotatorByName = "Gyroscope";
            Do("wait 0.1");
            // Without the sensor, the gyroscope stays off and the view keeps looking ahead.
            Assert.False(Input.gyro.enabled);
            Near(Vector3.forward, View.forward);
        }

        [Fact]
        public void CompassTurnsTheGyroscopeViewToItsNorthOnceEveryCalibrationInterval()
        {
            GpsPositionManager.InLocation = true;
            LoadAtTheScene();
            // Joystick movement before the compass's first reading switches the correction off.
            ApplicationData.Instance.MovementByName = "Joystick";
            Do("heading 0", Upright, "wait 10.1");
            Angle(0, View.eulerAngles.y);
            ApplicationData.Instance.MovementByName = "Automatic";
            // The compass is on at once, yet no correction has come 9.8 seconds later; the
            // correction lands within the next 0.4 seconds.
            Do("wait 9.8");
            Assert.True(Input.compass.enabled);
            Angle(0, View.eulerAngles.y);
            // North is -x in the scene.
            Do("wait 0.4");
            // With heading 0 the view is turned to north, -x, which is yaw 270.
            Angle(270, View.eulerAngles.y);
            Do("heading 30", "wait 9.6");
            Angle(270, View.eulerAngles.y);
            Do("wait 0.4");
            // The interval repeats: 9.6 seconds after heading 30 nothing has moved, and 0.4
            // seconds later yaw is 270 + 30 = 300.
            Angle(300, View.eulerAngles.y);
            // Back to automatic movement after another, the correction goes on.
            ApplicationData.Instance.MovementByName = "Joystick";
            ApplicationData.Instance.MovementByName = "Automatic";
            Do("heading 60", "wait 10.1");
            Angle(330, View.eulerAngles.y);
        }

        [Fact]
        public void CompassCorrectionWrapsIntoAHalfTurnEachWay()
        {
            GpsPositionManager.InLocation = true;
            LoadAtTheScene();
            var compass = CompassCorrection.Instance;
            // The view looks along +z (yaw 0) before any correction.
            Do(Upright, "heading 300", "wait 10.1");
            // 270 + 300 = 570, read as yaw 210 and stored as a Correction of -150, within a half
            // turn each way.
            Angle(210, View.eulerAngles.y);
            Assert.InRange(compass.Correction, -150.05f, -149.95f);
            Do("heading 0", "wait 10.1");
            // Heading 0 aims at yaw 270, which is stored as -90 rather than 270.
            Assert.InRange(compass.Correction, -90.05f, -89.95f);
            // -90 and -100 add up to -190; the next correction starts from 170.
            Do("heading 260", "wait 10.1", "wait 10.1");
            Angle(170, View.eulerAngles.y);
            Assert.InRange(compass.Correction, 169.95f, 170.05f);
        }

        [Fact]
        public void SwipeTurnsTheViewBySharesOfTheScreenAndFlingsOnUntilTouched()
        {
            Load(Example.Program.LocationLevel);
            // A fifth of the width and a tenth of the height of 5 degrees: left 1, down 0.5.
            Do("down PointerArea 540 960", "wait 0.02", "drag PointerArea 756 1152");
            Angle(0.5f, View.eulerAngles.x, 0.01f);
            Angle(359, View.eulerAngles.y, 0.01f);
            // Released, it flings on by five times the last frame's move, easing out over a second.
            Do("up PointerArea 756 1152", "wait 0.3");
            var flung = View.eulerAngles;
            // Only part of the fling has played out after 0.3 seconds: yaw is between 355 and 357,
            // pitch between 1.5 and 2.5.
            Assert.InRange(flung.y, 355f, 357f);
            Assert.InRange(flung.x, 1.5f, 2.5f);
            // Touching again stops the fling: half a second later the view has not moved.
            Do("down PointerArea 756 1152", "wait 0.5");
            Near(flung, View.eulerAngles);
        }

        [Fact]
        public void PitchStaysWithinEightyFiveDegreesEachWay()
        {
            Load(Example.Program.LocationLevel);
            // Each swipe over the screen's height turns 5 degrees and flings 25 more.
            for (var i = 0; i < 3; i++)
                Do("down PointerArea 540 1920", "drag PointerArea 540 0", "up PointerArea 540 0", "wait 1");
            // Three upward swipes of 30 degrees each would pitch 90 degrees up; the clamp holds at
            // -85, read as 275.
            Angle(275, View.eulerAngles.x);
            for (var i = 0; i < 6; i++)
                Do("down PointerArea 540 0", "drag PointerArea 540 1920", "up PointerArea 540 1920", "wait 1");
            // Six downward swipes, 180 degrees from -85, end held at 85.
            Angle(85, View.eulerAngles.x);
            ApplicationData.Instance.CameraRotatorByName = "Joystick";
            // With the stick pulled down, the view tries to pitch further and stays at 85.
            Do("down ViewJoystick 830 250", "drag ViewJoystick 830 180", "wait 1");
            Angle(85, View.eulerAngles.x);
        }

        [Fact]
        public void JoystickViewTurnsByTheStick()
        {
            Load(Example.Program.LocationLevel);
            Assert.Null(GameObject.Find("ViewJoystick"));
            ApplicationData.Instance.CameraRotatorByName = "Joystick";
            // Up and right: 2.5 degrees a second each way, eased in over half a second.
            Do("down ViewJoystick 830 250", "drag ViewJoystick 900 320", "wait 1");
            // With the ease-in, one second gives about 2.19 degrees each way rather than 2.5;
            // pitching up reads as negative.
            Angle(-2.19f, View.eulerAngles.x, 0.1f);
            Angle(2.19f, View.eulerAngles.y, 0.1f);
            // After release, the view comes to rest within half a second and then holds.
            Do("up ViewJoystick 900 320", "wait 0.5");
            var angles = View.eulerAngles;
            Do("wait 0.5");
            Near(angles, View.eulerAngles);
        }

        [Fact]
        public void SwitchingRotatorsRemovesTheOldOneWithItsHandlersAndSensors()
        {
            Load(Example.Program.LocationLevel);
            var data = ApplicationData.Instance;
            Do("down PointerArea 540 960", "drag PointerArea 756 960", "up PointerArea 756 960");
            data.CameraRotatorByName = "Joystick";
            Do("wait 0.02");
            // Read after the switch, so the later comparison also shows the first swipe's fling
            // ended with the swipe rotator.
            var angles = View.eulerAngles;
            // The swipe handlers went with the old rotator, so dragging the pointer area no longer
            // turns the view.
            Do("down PointerArea 540 960", "drag PointerArea 756 960", "wait 0.5");
            Near(angles, View.eulerAngles);
            Assert.True(Find("ViewJoystick").activeSelf);

            data.CameraRotatorByName = "Gyroscope";
            Assert.Null(GameObject.Find("ViewJoystick"));
            Assert.True(Input.gyro.enabled);
            data.CameraRotatorByName = "Swipe";
            // Leaving the gyroscope switches the sensor off and restores the system's sleep
            // timeout.
            Assert.False(Input.gyro.enabled);
            Assert.Equal(SleepTimeout.SystemSetting, Screen.sleepTimeout);
            // Setting the controller's type directly, without going through ApplicationData, also
            // switches the gyroscope on.
            Find<CameraRotatorController>("ZenteNoPlayer").CameraControllerType = CameraRotatorType.Gyroscope;
            Assert.True(Input.gyro.enabled);
        }

        [Fact]
        public void ASensorStaysOnWhileAnotherUserStillNeedsIt()
        {
            LoadAtTheScene();
            var data = ApplicationData.Instance;
            Do("heading 0");
            data.MovementByName = "Automatic";
            data.CameraRotatorByName = "Gyroscope";
            Do("wait 0.02");
            // With automatic movement and the gyroscope view, the compass is on.
            Assert.True(Input.compass.enabled);
            // The compass keeps the location service that GPS movement lets go of.
            data.MovementByName = "Joystick";
            Assert.Equal(LocationServiceStatus.Running, Input.location.status);
            Do("wait 0.02");
            // A frame later the compass is off, and with it the location service stops.
            Assert.False(Input.compass.enabled);
            Assert.Equal(LocationServiceStatus.Stopped, Input.location.status);
        }
    }
}
