/*
 * Checks the timed rate and purchase popups, the location proposal form, the posts queued for the
 * test server and the analytics lines in the log. Popup actions are invoked on ApplicationManager
 * through the call command prefixed by Manager. Their effects are read from active objects,
 * ApplicationData flags, the server's received bodies and the log. QueueAfterQuit quits the app so
 * it caches any unsent queue in cache.dat, then reads that file back, and null means nothing was
 * left to send. Restart keeps the data folder, so cached state reaches the next simulated start.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using ZenteNo.Connection;
using ZenteNo.Connection.Elements;
using ZenteNo.Core;
using Xunit;

namespace ZenteNo.Tests
{
    public class PopupTests : EngineTest
    {
        /// <summary>
        /// The object and component name are followed by the method name and its arguments.
        /// </summary>
        const string Manager = "call ApplicationManager ApplicationManager ";

        static bool Open(string name)
        {
            // Only active objects are found, so a hidden popup counts as closed.
            return GameObject.Find(name) != null;
        }

        static string AlertText
        {
            get { return Find<Text>("AlertMessage").text; }
        }

        /// <summary>
        /// Quits the app and reads the send queue it cached, or null when it cached none.
        /// </summary>
        SendDataElement QueueAfterQuit()
        {
            Host.Quit();
            var path = Path.Combine(DataFolder, "cache.dat");
            if (!File.Exists(path))
                return null;
            using (var file = File.OpenRead(path))
                return (SendDataElement)new BinaryFormatter().Deserialize(file);
        }

        [Fact]
        public void RatePopupOpensAfterItsDelayInALocationAndRecordsTheStars()
        {
            Load("MarketSquare");
            // At 59 seconds in the scene the rate popup has not opened, and 1.1 seconds later it
            // is open for the ratings and the submit.
            Host.Wait(59);
            Assert.False(Open("RatePopup"));
            Do("wait 1.1", "call RatePopup RateSubmit SetSceneQuality 4", "call RatePopup RateSubmit SetInterfaceUsability 5",
                Manager + "SubmitRatePopup RatePopup", "wait 0.02");
            Assert.False(Open("RatePopup"));
            Assert.True(ApplicationData.Instance.RateSubmited);
            Assert.Contains("Analytics: Application rating | Show = Show rate popup", Log);
            Assert.Contains("Analytics: Application rating | Scene quality = 4 | Interface usability = 5", Log);
        }

        [Fact]
        public void PurchasePopupOpensAfterItsDelayShowsThanksOnceBoughtAndPostsTheEmail()
        {
            Load("MarketSquare");
            // At 120.1 seconds the buy window shows; after a buy and the popup's destruction,
            // enabling it again shows the thanks window instead.
            Host.Wait(120.1f);
            Assert.True(Open("BuyWindow") && !Open("ThanksWindow"));
            Do(Manager + "BuyIapPopup", "call InAppPurchasePopup SinglePrefabInstance DestroyThis", "wait 0.02", Manager + "EnabledIapPopup");
            Assert.True(Open("ThanksWindow") && !Open("BuyWindow"));
            Do("type IapEmail visitor@example.com", Manager + "SubmitIapPopup InAppPurchasePopup", "wait 0.02");
            Assert.False(Open("InAppPurchasePopup"));
            Assert.True(ApplicationData.Instance.IapSubmited);
            // Once the purchase is submitted, Locations no longer shows StoryButton.
            Load("Locations");
            Assert.False(Open("StoryButton"));
            Assert.Contains("In-App Purchase | Show = Buy popup", Log);
            Assert.Contains("In-App Purchase | Buy = Buy popup", Log);
            Assert.Contains("In-App Purchase | Show = Thanks popup", Log);
            Assert.Contains("In-App Purchase | Submit = Thanks popup", Log);
            Assert.Contains("Analytics: transaction SubmitBuy", Log);
            // The server gets the email with an empty proposal list, and nothing is left in the
            // queue.
            Assert.Equal("{\"Email\":\"visitor@example.com\",\"ProposedLocations\":[]}", Server.Received.Last());
            Assert.Null(QueueAfterQuit());
        }

        [Fact]
        public void ProposedLocationIsPostedAndTheFormHiddenClearedAndThanked()
        {
            Load("Locations");
            var form = Find<Form.Form>("ProposeLocationForm");
            Do("type Name Anna", "type Email anna@example.com", "type LocationCountry Northland", "type LocationCity Millbrook",
                "type LocationAddress 1 Mill Lane", "type LocationName Old Mill", "type LocationDescription A water mill",
                Manager + "SubmitYourLocation ProposeLocationForm");
            // Submitting hides the form, empties every field and shows the thanks alert, and the
            // posted body carries the proposal with a null Email.
            Assert.False(form.gameObject.activeSelf);
            Assert.All(form.Fields, f => Assert.Equal("", f.Input.text));
            Assert.Equal("Thank you! Your proposal has been sent.", AlertText);
            Assert.Equal("{\"Email\":null,\"ProposedLocations\":[{\"Name\":\"Anna\",\"Email\":\"anna@example.com\",\"LocationCountry\":\"Northland\","
                + "\"LocationCity\":\"Millbrook\",\"LocationAddress\":\"1 Mill Lane\",\"LocationName\":\"Old Mill\",\"LocationDescription\":\"A water mill\"}]}",
                Server.Received.Last());
            Assert.Null(QueueAfterQuit());
        }

        [Fact]
        public void QueueIsCachedOfflineAndPostedAtTheNextStart()
        {
            var proxy = WebRequest.DefaultWebProxy;
            // Port 1 on loopback serves as a proxy the send cannot reach, so the email stays
            // queued and is cached at quit.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1/");
            try
            {
                ApplicationManager.Initialize();
                ConnectionManager.Instance.SendEmail("visitor@example.com");
                Assert.Equal("visitor@example.com", QueueAfterQuit().Email);
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
            }
            // Counting the bodies before Restart lets the test check for exactly one new post, the
            // cached queue sent at the next Initialize.
            var received = Server.Received.Count;
            Restart();
            ApplicationManager.Initialize();
            Assert.Equal("{\"Email\":\"visitor@example.com\",\"ProposedLocations\":[]}", Server.Received.Skip(received).Single());
            Assert.Null(QueueAfterQuit());
            var pairs = new NameValueCollection { { "oauth", "demo-key" }, { "data", "{}" } };
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            var port = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            // Posting straight to a port with nothing listening returns an empty string and logs
            // the connection problem, without throwing.
            Assert.Equal("", ConnectionManager.Post("http://127.0.0.1:" + port + "/", pairs));
            Assert.Contains("There is problem with connection to http://127.0.0.1:" + port + "/", Log);
        }

        [Fact]
        public void AnalyticsLogsEachLevelButTheFirstAndTheTimeInLevelsAndInTheApp()
        {
            ApplicationManager.Initialize();
            Load("Splash");
            Load("Locations");
            Load("MarketSquare");
            Host.Quit();
            // Timings vary, so they are cut from each analytics line before the comparison; no
            // LogScreen line is logged for Splash.
            var events = Regex.Matches(Log, @"Analytics: (.*\|.*)").Cast<Match>()
                .Select(m => Regex.Replace(m.Groups[1].Value.TrimEnd('\r'), @" \| Timing = [0-9.,E-]+", ""));
            Assert.Equal(new[]
            {
                "LogScreen | Screen name = Locations",
                "LogScreen | Screen name = MarketSquare",
                "Application timing | Previous scene name = Locations | Version = 1.0",
                "Application timing | Previous scene name = MarketSquare | Version = 1.0",
                "Application timing | Previous scene name = ZenteNo | Version = 1.0",
                "Application timing | Previous scene name = ZenteNo | Version = 1.0"
            }, events);
        }

        [Fact]
        public void RatingWithAStarMissingShowsEmptyInfoAndKeepsThePopup()
        {
            Load("MarketSquare");
            // With only the scene quality set, the submit shows the alert, the popup stays open
            // and no rating is logged.
            Do("wait 60.1", "call RatePopup RateSubmit SetSceneQuality 3", Manager + "SubmitRatePopup RatePopup", "wait 0.02");
            Assert.Equal("Please rate both the scene and the interface.", AlertText);
            Assert.True(Open("RatePopup"));
            Assert.False(ApplicationData.Instance.RateSubmited);
            Assert.DoesNotContain("Scene quality", Log);
        }

        [Fact]
        public void BadEmailShowsTheFormAlertAndSendsNothing()
        {
            Load("Locations");
            // The address is refused: the alert shows, the popup and StoryButton stay, and nothing
            // is queued.
            Do(Manager + "BuyIapPopup", Manager + "EnabledIapPopup", "type IapEmail visitor@example",
                Manager + "SubmitIapPopup InAppPurchasePopup", "wait 0.02");
            Assert.Equal("Please enter a valid e-mail address.", AlertText);
            Assert.True(Open("InAppPurchasePopup") && Open("StoryButton"));
            Assert.False(ApplicationData.Instance.IapSubmited);
            Assert.Null(QueueAfterQuit());
        }

        [Fact]
        public void SecondPurchaseSubmitDoesNothingAndTheStoryButtonGoes()
        {
            Load("Locations");
            // The second submit logs nothing more, and enabling the popup afterwards opens
            // nothing.
            Do(Manager + "BuyIapPopup", Manager + "EnabledIapPopup", "type IapEmail visitor@example.com",
                Manager + "SubmitIapPopup InAppPurchasePopup", Manager + "SubmitIapPopup InAppPurchasePopup", "wait 0.02");
            Assert.Single(Regex.Matches(Log, "Submit = Thanks popup").Cast<Match>());
            Assert.False(Open("StoryButton"));
            Do(Manager + "EnabledIapPopup", "wait 0.02");
            Assert.False(Open("InAppPurchasePopup"));
        }

        [Fact]
        public void PopupTimersStopInAnAppLevel()
        {
            Load("MarketSquare");
            // 59 seconds in the scene plus 62 in Locations come to 121, past both delays, yet no
            // popup opens because the timers stop outside the scene.
            Host.Wait(59);
            Load("Locations");
            Host.Wait(62);
            Assert.False(Open("RatePopup") || Open("InAppPurchasePopup"));
            Assert.DoesNotContain("Show rate popup", Log);
        }

        [Fact]
        public void RatedAppAndShownPurchasePopupStayClosedAfterARestart()
        {
            Load("MarketSquare");
            // The rating is submitted and the purchase popup that appeared at 120 seconds is
            // destroyed, then the app is quit and restarted.
            Do("wait 120.1", "call RatePopup RateSubmit SetSceneQuality 2", "call RatePopup RateSubmit SetInterfaceUsability 2",
                Manager + "SubmitRatePopup RatePopup", "call InAppPurchasePopup SinglePrefabInstance DestroyThis");
            Host.Quit();
            Restart();
            Load("MarketSquare");
            // After the restart, neither popup opens within 121 seconds, so both states last
            // across the restart.
            Host.Wait(121);
            Assert.False(Open("RatePopup") || Open("InAppPurchasePopup"));
        }
    }
}
