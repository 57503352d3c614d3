/*
 * Drives the quality system through whole levels. It covers choosing a quality in the options menu
 * and keeping it across a restart. It covers the automatic quality that starts on entering the
 * location level and moves the quality one fold per measurement according to the frame rate. It
 * also covers the scene objects and camera clipping that follow the current quality. Measure runs
 * frames at a fixed rate, reads ApplicationData's quality name and treats the presence of the
 * QualityFPS object as the sign that measuring is still going on.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using ZenteNo.Clipping;
using ZenteNo.Core;
using ZenteNo.Quality;
using Xunit;

namespace ZenteNo.Tests
{
    public class QualityTests : EngineTest
    {
        static ApplicationData Data
        {
            get { return ApplicationData.Instance; }
        }

        static void EnterLocation()
        {
            Assert.NotNull(ApplicationManager.Instance);
            Load(Example.Program.LocationLevel);
        }

        /// <summary>
        /// Runs the frames at that rate and notes, in the middle of each 10 s measurement after the
        /// first 5 s, the quality and whether the measuring goes on.
        /// </summary>
        static List<string> Measure(float fps, int windows)
        {
            // Each entry is the quality name, with " stopped" appended once QualityFPS can no
            // longer be found; at 5 fps each frame advances 0.2 s.
            var seen = new List<string>();
            Host.Wait(5, 1 / fps);
            for (var i = 0; i < windows; i++)
            {
                Host.Wait(10, 1 / fps);
                seen.Add(Data.QualityByName + (GameObject.Find("QualityFPS") == null ? " stopped" : ""));
            }
            return seen;
        }

        [Fact]
        public void QualityLevelFollowsTheChosenQuality()
        {
            Application.LoadLevel("Splash");
            // The Loading click on the splash leads to the location level, and the waits give each
            // level time to load.
            Do("wait 3", "click Loading", "wait 4");
            Assert.Equal(Example.Program.LocationLevel, Application.loadedLevelName);
            // Opens the options panel, waits one frame, then picks Fantastic, which must show at
            // once as Unity quality level 5.
            Do("call OptionsButton InitializeSinglePrefabInstance PrefabSetActiveSwitch true", "wait 0.02",
                "call QualityByNameOption SelectOption ChangeOptionValue QualityByName_Fantastic");
            Assert.Equal(5, QualitySettings.GetQualityLevel());
            Host.Quit();

            // After a quit and restart the level is still 5, so the choice outlives the session.
            Restart();
            Assert.NotNull(ApplicationManager.Instance);
            Assert.Equal(5, QualitySettings.GetQualityLevel());
        }

        [Fact]
        public void LocationLevelStartsAutomaticQuality()
        {
            EnterLocation();
            // Entering the location sets level 2 and flags the automatic quality as set; at 5 fps
            // one measurement drops it to Fastest, level 0.
            Assert.Equal(2, QualitySettings.GetQualityLevel());
            Assert.True(Data.AutoQualitySetted);
            Assert.Equal(new[] { "Fastest" }, Measure(5, 1));
            Assert.Equal(0, QualitySettings.GetQualityLevel());
        }

        [Fact]
        public void LowFrameRateStepsDownToFastestThenStops()
        {
            EnterLocation();
            // Starting from Fantastic, each measurement at 5 fps steps one fold down; once at
            // Fastest, the next measurement stops instead of going lower.
            Data.Quality = QualityType.Fantastic;
            Assert.Equal(new[] { "Good", "Normal", "Fastest", "Fastest stopped" }, Measure(5, 4));
        }

        [Fact]
        public void HighFrameRateStepsUpToFantasticThenStops()
        {
            EnterLocation();
            // The mirror of the case above: at 30 fps each measurement steps one fold up, and
            // measuring stops once Fantastic is reached.
            Data.Quality = QualityType.Fastest;
            Assert.Equal(new[] { "Normal", "Good", "Fantastic", "Fantastic stopped" }, Measure(30, 4));
        }

        [Fact]
        public void FrameRateFrom10To25KeepsTheQualityAndStops()
        {
            EnterLocation();
            // At 20 fps the automatic start quality, Normal, is kept, and measuring stops after
            // one measurement.
            Assert.Equal(new[] { "Normal stopped" }, Measure(20, 1));
            // The bounds 10 and 25 themselves also leave the quality at Normal, and no measuring
            // object is left after a frame.
            QualityController.Instance.ChangeQuality(10);
            QualityController.Instance.ChangeQuality(25);
            Host.Frame(0.02f);
            Assert.Equal(QualityType.Normal, Data.Quality);
            Assert.Null(GameObject.Find("QualityFPS"));
        }

        [Fact]
        public void AutomaticQualityRunsOncePerInstall()
        {
            EnterLocation();
            // Good is set after the automatic run; the restart keeps Good and no QualityFPS
            // appears, so the automatic quality does not start again.
            Data.Quality = QualityType.Good;
            Host.Quit();

            Restart();
            EnterLocation();
            Assert.Equal(QualityType.Good, Data.Quality);
            Assert.Null(GameObject.Find("QualityFPS"));
        }

        [Fact]
        public void ObjectsFollowTheQualityFolds()
        {
            EnterLocation();
            var objects = Find<SceneQuality>("QualityObjects").ObjectElements;
            var clipping = Find<LayersClippingDistance>("PlayerCamera");
            // At the automatic start quality the second object is off and clipping is on; Good
            // turns both objects on, and Fastest turns clipping off.
            Assert.Equal(new[] { true, false, true }, new[] { objects[0].activeSelf, objects[1].activeSelf, clipping.enabled });
            Data.QualityByName = "Good";
            Assert.Equal(new[] { true, true, true }, new[] { objects[0].activeSelf, objects[1].activeSelf, clipping.enabled });
            Data.QualityByName = "Fastest";
            Assert.Equal(new[] { true, false, false }, new[] { objects[0].activeSelf, objects[1].activeSelf, clipping.enabled });
            Load("Locations");
            // The level's objects are gone, and none of their handlers is left on the settings.
            var handlers = ((System.Delegate)typeof(ApplicationData).GetField("DataChanged", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Data)).GetInvocationList();
            // Object here is UnityEngine.Object, and the cast brings in Unity's equality, which
            // reports a destroyed object as equal to null.
            Assert.DoesNotContain(handlers, h => h.Target is Object && (Object)h.Target == null);
            Load(Example.Program.LocationLevel);
            // When the level reloads with Fastest still chosen, the new camera starts with
            // clipping off.
            Assert.False(Find<LayersClippingDistance>("PlayerCamera").enabled);
        }
    }
}
