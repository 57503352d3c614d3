/*
 * Checks app start-up and the options menu. The language, movement and camera-rotator choices must
 * come back on the next start. A prefs file of another type, a damaged language cache or an
 * unreachable server must fall back to defaults. Texts must follow the language, and options must
 * be shown, stored or refused. Each test drives the engine through the base class's helpers,
 * mostly Do with command strings. It reads the outcome from ApplicationData.Instance, from
 * translations and from UI objects found by name. The last test covers the XML, list and enum
 * helpers.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using ZenteNo.Core;
using ZenteNo.Helpers;
using ZenteNo.Localization;
using ZenteNo.Localization.UI;
using ZenteNo.Quality;
using ZenteNo.UI;
using ZenteNo.UI.Prefabs;
using Xunit;

namespace ZenteNo.Tests
{
    public class AppStartTests : EngineTest
    {
        /// <summary>
        /// Port 1 on the loopback address, where no server answers in these tests, so every
        /// download fails and only cached or default texts remain.
        /// </summary>
        const string ClosedServer = "http://127.0.0.1:1/";
        /// <summary>
        /// Sent once, this command opens the options menu; sent again, it closes it, as the options
        /// test shows.
        /// </summary>
        const string OpenOptions = "call OptionsButton InitializeSinglePrefabInstance PrefabSetActiveSwitch true";

        /// <summary>
        /// Gives EnumHelper one member with a Description and one without, so its output shows the
        /// description replacing the name only where one is set.
        /// </summary>
        enum Named
        {
            [Description("Tilt")] Accelerometer,
            Joystick
        }

        string Prefs
        {
            get { return Path.Combine(DataFolder, "prefs.dat"); }
        }

        static ApplicationData Data
        {
            get { return ApplicationData.Instance; }
        }

        /// <summary>
        /// The order is language, movement, camera rotator, and every comparison below relies on
        /// it.
        /// </summary>
        static string[] Settings()
        {
            return new[] { Data.Language, Data.MovementByName, Data.CameraRotatorByName };
        }

        static string Translate(string key)
        {
            // Asks for '-' as the fallback, so any key with no text shows up as '-' in the
            // assertions.
            return TranslationManager.Instance.GetTranslation(key, "-");
        }

        static string SpriteOf(string name)
        {
            return Find<Image>(name).sprite.name;
        }

        /// <summary>
        /// Changes the ApplicationManager prefab loaded from Resources, so the tests call it before
        /// ApplicationManager.Instance is first read.
        /// </summary>
        static void UseServer(string url)
        {
            ((GameObject)Resources.Load("ApplicationManager")).GetComponent<ApplicationManager>().AppServerUrl = url;
        }

        static void OpenOptionsInLocation()
        {
            Assert.NotNull(ApplicationManager.Instance);
            Load(Example.Program.LocationLevel);
            Do(OpenOptions, "wait 0.02");
        }

        [Fact]
        public void NextStartReadsBackWhatWasChosen()
        {
            var manager = ApplicationManager.Instance;
            Assert.Equal("ApplicationManager", manager.name);
            Assert.True(File.Exists(Path.Combine(DataFolder, "English.dat")));
            Assert.Equal(new[] { "English", "Joystick", "Swipe" }, Settings());
            Data.Language = "Polish";
            Data.MovementByName = "Accelerometer";
            // Resuming leaves the prefs unwritten; only pausing creates prefs.dat.
            Host.Pause(false);
            Assert.False(File.Exists(Prefs));
            Host.Pause(true);
            Assert.True(File.Exists(Prefs));
            // This is set after that save yet read back after Restart, so some step between here
            // and Restart must save again.
            Data.CameraRotatorByName = "Joystick";
            Object.Destroy(manager.gameObject);
            Host.Frame(0.02f);

            Restart();
            Assert.NotNull(ApplicationManager.Instance);
            Assert.Equal(new[] { "Polish", "Accelerometer", "Joystick" }, Settings());
        }

        [Fact]
        public void PrefsOfAnotherTypeFallBackToTheDefaults()
        {
            // An object of another type is serialized in place of the prefs. The start must reject
            // it and use the defaults, with the language following Application.systemLanguage.
            using (var file = File.Create(Prefs))
                new BinaryFormatter().Serialize(file, new LanguageElement("Joystick", "CameraRotatorOut"));
            Application.systemLanguage = SystemLanguage.Polish;
            Assert.NotNull(ApplicationManager.Instance);
            Assert.Equal(new[] { "Polish", "Joystick", "Swipe" }, Settings());
        }

        [Fact]
        public void TextsFollowTheChosenLanguage()
        {
            Assert.NotNull(ApplicationManager.Instance);
            var texts = new[] { TextTransform.Type.ToUpperCase, TextTransform.Type.ToLowerCase, TextTransform.Type.ToTitleCase }
                .Select(type =>
                {
                    // Each caption starts with placeholder text that its translation replaces
                    // after a frame, and each gets a different case transform.
                    var text = new GameObject("Caption", typeof(RectTransform)).AddComponent<Text>();
                    text.text = "Thanks";
                    text.gameObject.AddComponent<TextTranslation>().TranslationKey = "rate_thanks";
                    text.gameObject.AddComponent<TextTransform>().TextTransformType = type;
                    return text;
                }).ToList();
            Host.Frame(0.02f);
            Assert.Equal(new[] { "THANK YOU FOR YOUR RATING!", "thank you for your rating!", "Thank You For Your Rating!" }, texts.Select(t => t.text));

            // No frame runs after the switch, so the texts update as soon as Language is set.
            Data.Language = "Polish";
            Assert.Equal(new[] { "DZIĘKUJEMY ZA OCENĘ!", "dziękujemy za ocenę!", "Dziękujemy Za Ocenę!" }, texts.Select(t => t.text));
            Assert.True(File.Exists(Path.Combine(DataFolder, "Polish.dat")));
            // This key still reads in English after the switch to Polish, while an unknown key
            // gives the '-' fallback.
            Assert.Equal("Open daily", Translate("info_tower_footer"));
            Assert.Equal("-", Translate("no_such_key"));
        }

        [Fact]
        public void OfflineStartReadsTheCachedLanguages()
        {
            Assert.NotNull(ApplicationManager.Instance);
            Data.Language = "Polish";
            Host.Quit();

            Restart();
            // With the server closed, the Polish title can only come from the file cached before
            // quitting.
            UseServer(ClosedServer);
            Assert.NotNull(ApplicationManager.Instance);
            Assert.Equal("Rynek Główny", Translate("scene_title"));
            Assert.Equal("Open daily", Translate("info_tower_footer"));
        }

        [Fact]
        public void DamagedCacheGivesTheDefaultTexts()
        {
            // This is not XML, so reading the cache fails, and with no server either, no
            // translation is found.
            File.WriteAllText(Path.Combine(DataFolder, "English.dat"), "<damaged");
            UseServer(ClosedServer);
            Assert.NotNull(ApplicationManager.Instance);
            Assert.Equal("-", Translate("scene_title"));
        }

        [Fact]
        public void OptionsMenuShowsAndStoresTheChosenValues()
        {
            OpenOptionsInLocation();
            Assert.True(InitializeSinglePrefabInstance.OptionsMenuActive);
            Assert.Equal("Swipe", Find<Text>("CameraRotatorByNameValue").text);
            // Two choices are followed by the pick button. Afterwards the values are stored and
            // the labels already read in the new language.
            Do("call MovementByNameOption SelectOption ChangeOptionValue MovementByName_Accelerometer",
                "call LanguageOption SelectOption ChangeOptionValue Language_Polish",
                "call OptionsWindow PickupButton Pick");
            Assert.Equal(new[] { "Polish", "Accelerometer" }, Settings().Take(2));
            Assert.Equal(new[] { "Polski", "Przechylanie" }, new[] { "LanguageValue", "MovementByNameValue" }.Select(n => Find<Text>(n).text));
            // Each option's sprite is On for the chosen value and Off for the rest.
            Assert.Equal(new[] { "Off", "On", "Off", "On" },
                new[] { "MovementByName_Joystick", "MovementByName_Accelerometer", "Language_English", "Language_Polish" }.Select(SpriteOf));

            Do("call MovementByName_Joystick PickupButtonActivator setActive true");
            Assert.Equal("On", SpriteOf("MovementByName_Joystick"));
            Do("call OptionsWindow PickupButton PickAutomaticMovement");
            Assert.Equal("On", SpriteOf("MovementByName_Joystick"));

            var scroll = Find<ScrollRect>("ScrollArea");
            // Scrolled to the bottom, so that closing the menu can be seen to reset it to the top,
            // 1.
            scroll.verticalNormalizedPosition = 0;
            Do(OpenOptions);
            Assert.False(InitializeSinglePrefabInstance.OptionsMenuActive);
            Assert.Null(GameObject.Find("OptionsWindow"));
            Assert.Equal(1, scroll.verticalNormalizedPosition);

            // Closed by ClearOptions, reopened, then the language option clicked: only the
            // language panel appears.
            Do(OpenOptions, "call OptionsWindow DeleteOptions ClearOptions", OpenOptions, "click LanguageOption");
            Assert.True(InitializeSinglePrefabInstance.OptionsMenuActive);
            Assert.NotNull(GameObject.Find("MovementByNameOption"));
            Assert.NotNull(GameObject.Find("LanguagePanel"));
            Assert.Null(GameObject.Find("MovementPanel"));
        }

        [Fact]
        public void TabletGetsTheFullOptionsWindowAndItsToggles()
        {
            Screen.dpi = 200;
            OpenOptionsInLocation();
            var window = Find("OptionsWindowFull");
            var toggle = new GameObject("MenuToggle").AddComponent<InitializeSinglePrefabInstanceOptions>();
            toggle.PrefabName = "OptionsWindow";
            // The first switch from this second toggle hides the open full window while the menu
            // still counts as active; the second switch shows it again.
            toggle.PrefabSetActiveSwitch(true);
            Assert.False(window.activeSelf);
            Assert.True(InitializeSinglePrefabInstance.OptionsMenuActive);
            toggle.PrefabSetActiveSwitch(true);
            Assert.True(window.activeSelf);

            // ClearOptions on the full window clears the active flag and removes the menu and the
            // movement panel.
            Do("call OptionsWindowFull DeleteOptions ClearOptions");
            Assert.False(InitializeSinglePrefabInstance.OptionsMenuActive);
            Assert.Null(GameObject.Find("Menu"));
            Assert.Null(GameObject.Find("MovementPanel"));
        }

        [Fact]
        public void RefusedOptionsShowAnAlertAndKeepTheOldValue()
        {
            OpenOptionsInLocation();
            // Each refusal writes its reason to AlertMessage: no gyroscope, location service off,
            // then no position that GPS mode accepts.
            Do("device gyroscope off", "call CameraRotatorByNameOption SelectOption ChangeOptionValue CameraRotatorByName_Gyroscope");
            Assert.StartsWith("Your device doesn't support gyroscope", Find<Text>("AlertMessage").text);
            const string automatic = "call MovementByNameOption SelectOption ChangeOptionValue MovementByName_Automatic";
            Do("device location off", automatic);
            Assert.StartsWith("Your GPS is off", Find<Text>("AlertMessage").text);
            Do("device location on", automatic);
            Assert.StartsWith("GPS mode runs only", Find<Text>("AlertMessage").text);
            // Cleared so that the next check sees a message written again for the far position,
            // not the one left from before.
            Find<Text>("AlertMessage").text = "";
            Do("gps 50.2 19.9373", automatic);
            Assert.StartsWith("GPS mode runs only", Find<Text>("AlertMessage").text);
            Assert.Equal(new[] { "Joystick", "Swipe" }, Settings().Skip(1));
            Assert.Equal("Joystick", Find<Text>("MovementByNameValue").text);

            // This nearer position, 50.0617 rather than 50.2, is accepted.
            Do("gps 50.0617 19.9373", automatic);
            Assert.Equal("Automatic", Data.MovementByName);
        }

        [Fact]
        public void HelpersReadXmlListsAndEnums()
        {
            // After RemoveNodes keeps only the scene_title translation, exactly one translation
            // node is left.
            var xml = XmlHelper.LoadXml("http://127.0.0.1:" + Server.Port + "/Polish.xml");
            var language = xml.DocumentElement;
            Assert.Equal("Polish", XmlHelper.GetXmlAttributeText(language, "name"));
            Assert.False(XmlHelper.HaveAttribute(language, "key"));
            XmlHelper.RemoveNodes(xml, "//translation[@key!='scene_title']");
            Assert.True(XmlHelper.HaveAttribute(language.SelectSingleNode("translation"), "key"));
            Assert.Equal(1, language.SelectNodes("translation").Count);
            // An unreachable address gives a document with no root element, not null and not an
            // exception.
            Assert.Null(XmlHelper.LoadXml(ClosedServer + "Polish.xml").DocumentElement);

            // IsNullOrEmpty is an extension that accepts a null list and also works on a lazy
            // query.
            Assert.True(((List<int>)null).IsNullOrEmpty());
            Assert.True(new List<int>().IsNullOrEmpty());
            Assert.False(new List<int> { 1 }.IsNullOrEmpty());
            Assert.False(new[] { 1, 2, 3 }.Where(i => i > 0).IsNullOrEmpty());
            Assert.Equal(new[] { "Fastest", "Normal", "Good", "Fantastic" }, EnumHelper.ToStringArray(typeof(QualityType)));
            Assert.Equal(new[] { "Tilt", "Joystick" }, EnumHelper.ToStringArray(typeof(Named)));
        }
    }
}
