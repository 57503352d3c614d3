/*
 * Follows the app's level flow from splash through the location check to the importer, which
 * downloads scene files from the test server into the data folder and then opens the scene. Tests
 * read Application.loadedLevelName, the location service status, the progress bar's x scale, the
 * files under the data folder and the captured log. Files added to the server's data and the
 * changed proxy are put back in finally blocks, so the shared server and the static proxy stay as
 * the other tests expect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using ZenteNo.Gps;
using ZenteNo.UI;
using Xunit;

namespace ZenteNo.Tests
{
    public class NavigationTests : EngineTest
    {
        /// <summary>
        /// The server's own copy of the files, used to compare the downloaded bytes.
        /// </summary>
        static readonly string ServerData = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "importerdata");

        /// <summary>
        /// Where the importer stores the scene's asset files inside this test's data folder.
        /// </summary>
        string Assets
        {
            get { return Path.Combine(DataFolder, "SCENA", "assets"); }
        }

        [Fact]
        public void SplashRedirectsAfterItsDelayAndLocationsSetsInLocationThenLeadsToLoading()
        {
            Load("Splash");
            // The splash redirect fires between 1.9 and 2.1 seconds after the load.
            Host.Wait(1.9f);
            Assert.Equal("Splash", Application.loadedLevelName);
            Host.Wait(0.2f);
            Assert.Equal("Locations", Application.loadedLevelName);
            // Locations starts the location service, and InLocation stays false until a fix
            // arrives.
            Assert.Equal(LocationServiceStatus.Initializing, Input.location.status);
            Do("wait 0.1");
            Assert.False(GpsPositionManager.InLocation);
            // A fix near the scene's position sets InLocation within 0.04 seconds.
            Do("gps 50.0620 19.9380", "wait 0.04");
            Assert.True(GpsPositionManager.InLocation);
            // Leaving by the Loading button also stops the location service.
            Do("click Loading");
            Assert.Equal("Loading", Application.loadedLevelName);
            Assert.Equal(LocationServiceStatus.Stopped, Input.location.status);
        }

        [Fact]
        public void RedirectWithoutDelayLoadsAtOnceAndOnlyTheFirstFixIsCheckedForTheRange()
        {
            // A SceneRedirect with no delay set loads its level on the first frame.
            new GameObject("Redirect").AddComponent<SceneRedirect>().SceneName = "Locations";
            Host.Frame(0.02f);
            Assert.Equal("Locations", Application.loadedLevelName);
            // With the flag forced true, a far fix clears it, and a later near fix does not set it
            // again.
            GpsPositionManager.InLocation = true;
            Do("gps 50.1 19.9", "wait 0.04");
            Assert.False(GpsPositionManager.InLocation);
            Do("gps 50.0617 19.9373", "wait 0.04");
            Assert.False(GpsPositionManager.InLocation);
        }

        [Fact]
        public void ImporterDownloadsTheBundlesFillsTheBarAndEntersTheLocation()
        {
            Load("Loading");
            var bar = Find<RectTransform>("ProgressBar");
            // The bar's x scale is recorded each time it changes, for up to 50 frames or until the
            // level leaves Loading.
            var steps = new List<double> { bar.localScale.x };
            for (var i = 0; i < 50 && Application.loadedLevelName == "Loading"; i++)
            {
                Host.Frame(0.02f);
                if (bar.localScale.x != steps.Last())
                    steps.Add(bar.localScale.x);
            }
            // The steps 1/6, 1/3, 1/2, 3/4 and 1 are compared after rounding to three places.
            Assert.Equal(new[] { 0, 0.167, 0.333, 0.5, 0.75, 1 }, steps.Select(x => Math.Round(x, 3)));
            Assert.Equal("MarketSquare", Application.loadedLevelName);
            Assert.Contains("POST http://scenes.example/importerdata/index.php 200", Log);
            Assert.Equal(File.ReadAllBytes(Path.Combine(ServerData, "SCENA", "assets", "people.dat")),
                File.ReadAllBytes(Path.Combine(Assets, "people.dat")));
            Assert.DoesNotContain("ERROR", Log);
        }

        [Fact]
        public void FilesOnTheDeviceAreKeptAndABundleThatFailsToLoadIsListed()
        {
            // The non-empty file already on the device is left unchanged, and the empty one fails
            // to load as a bundle, so it is listed and the importer stays in Loading.
            Directory.CreateDirectory(Assets);
            File.WriteAllText(Path.Combine(Assets, "buildings.dat"), "kept");
            File.WriteAllBytes(Path.Combine(Assets, "people.dat"), new byte[0]);
            Load("Loading");
            Host.Wait(1);
            Assert.Equal("kept", File.ReadAllText(Path.Combine(Assets, "buildings.dat")));
            Assert.Contains("WEB_LOADED: 0 of 3", Log);
            Assert.Contains("ERROR LOADING BUNDLES:" + Environment.NewLine + DataFolder + "/SCENA/assets/people.dat" + Environment.NewLine, Log);
            Assert.Equal("Loading", Application.loadedLevelName);
        }

        [Fact]
        public void PathOutsideTheDataFolderIsRefusedAndAFailedDownloadIsPassedOver()
        {
            // The first listed name encodes a parent-folder path, and the second file is deleted
            // after Load's first frame but before its download.
            var listed = Path.Combine(ServerData, "..%2Fescape.dat");
            var gone = Path.Combine(ServerData, "SCENA", "assets", "gone.dat");
            File.WriteAllText(listed, "outside");
            File.WriteAllText(gone, "listed, then gone");
            try
            {
                Load("Loading");
                File.Delete(gone);
                Host.Wait(1);
            }
            finally
            {
                File.Delete(listed);
                File.Delete(gone);
            }
            Assert.Contains("DOWNLOAD ..%2Fescape.dat INVALID_PATH", Log);
            Assert.Contains("DOWNLOAD SCENA/assets/gone.dat DOWNLOAD_ERROR: ", Log);
            // Nothing lands one level above the data folder, and the failed download does not keep
            // the importer from entering the scene.
            Assert.False(File.Exists(Path.Combine(DataFolder, "..", "escape.dat")));
            Assert.Equal("MarketSquare", Application.loadedLevelName);
        }

        [Fact]
        public void UnreachableServerIsLoggedAndTheImporterStays()
        {
            // A listener is bound and then stopped to get a loopback port with nothing listening,
            // which serves as an unreachable proxy.
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            var proxy = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port + "/");
            closed.Stop();
            try
            {
                Load("Loading");
                Host.Wait(1);
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
            }
            // Directory.GetFiles would throw if the folder were missing, so the assets folder
            // exists but holds no files.
            Assert.Contains("WWW Error: ", Log);
            Assert.Equal("Loading", Application.loadedLevelName);
            Assert.Equal(0, Find<RectTransform>("ProgressBar").localScale.x);
            Assert.Empty(Directory.GetFiles(Assets));
        }
    }
}
