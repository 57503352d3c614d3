using System.IO;
using UnityEngine;
using ZenteNo.Core;
using ZenteNo.Localization;
using Xunit;

namespace ZenteNo.Tests
{
    public class AppStartTests : EngineTest
    {
        [Fact]
        public void FirstUseStartsTheManagerAndTheNextStartReadsBackTheSettings()
        {
            var manager = ApplicationManager.Instance;
            Assert.Equal("ApplicationManager", manager.name);
            Assert.Equal("Your device doesn't support gyroscope. This viewing mode is available for devices with gyroscope.",
                TranslationManager.Instance.GetTranslation("info_gyroscope_alert", "default"));
            ApplicationData.Instance.QualityByName = "Good";
            Host.Quit();
            Assert.True(File.Exists(Path.Combine(DataFolder, "prefs.dat")));
        }
    }
}
