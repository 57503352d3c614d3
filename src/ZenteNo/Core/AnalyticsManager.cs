/*
 * Sends Unity Analytics custom events: a screen event on each loaded scene after index 0, time
 * spent per scene and per session, and rating-popup and purchase events. The first instance
 * becomes the static Instance. _sceneTimeStart and _previousSceneName track the scene being timed.
 * A scene load logs the previous scene's time, a pause logs both timings and clears the name, and
 * a resume restarts both clocks. OnDestroy logs the final timings and sets a static flag so later
 * Instance calls no longer try to initialize.
 */
using System;
using System.Collections.Generic;
using ZenteNo.UI.Popups;
using UnityEngine;
using UnityEngine.Analytics;

namespace ZenteNo.Core
{
    [RequireComponent(typeof(ApplicationManager))]
    [DisallowMultipleComponent]
    public class AnalyticsManager : MonoBehaviour
    {
        private static AnalyticsManager _instance;
        /// <summary>
        /// Static and never reset, so it stays true for the rest of the process once set.
        /// </summary>
        private static bool _applicationIsQuitting;
        
        private DateTime _applicationTimeStart;
        private DateTime _sceneTimeStart;
        private bool _applicationPaused;
        private string _previousSceneName;

        public static AnalyticsManager Instance
        {
            get
            {
                // When no instance exists and the app is not quitting,
                // ApplicationManager.Initialize is called before the read. The result can still be
                // null.
                if (_instance == null && !_applicationIsQuitting)
                {
                    ApplicationManager.Initialize();
                }
                return _instance;
            }
        }
        
        private void Awake()
        {
            // A later instance does not replace the first and leaves the timers untouched.
            if (_instance != null)
            {
                return;
            }
            _instance = this;
            _applicationTimeStart = DateTime.Now;
        }

        private void OnLevelWasLoaded(int level)
        {
            if (level == 0)
            {
                return;
            }
            // Fixed gender and birth-year values are sent before each screen event.
            Analytics.SetUserGender(Gender.Unknown);
            Analytics.SetUserBirthYear(1990);
            Analytics.CustomEvent("LogScreen", new Dictionary<string, object>
            {
                { "Screen name", Application.loadedLevelName }
            });
            // The name is empty before the first timed scene and after a pause, so no scene time
            // is logged in those cases.
            if (!string.IsNullOrEmpty(_previousSceneName))
            {
                LogSceneTime();   
            }
            _sceneTimeStart = DateTime.Now;
            _previousSceneName = Application.loadedLevelName;
        }
        
        private void LogSceneTime()
        {
            Analytics.CustomEvent("Application timing", new Dictionary<string, object>
            {
                { "Timing", GetTiming(_sceneTimeStart) },
                { "Previous scene name", _previousSceneName },
                { "Version", ApplicationManager.Instance.Version }
            });
        }

        private void LogApplicationTime()
        {
            Analytics.CustomEvent("Application timing", new Dictionary<string, object>
            {
                { "Timing", GetTiming(_applicationTimeStart) },
                { "Previous scene name", "ZenteNo" },
                { "Version", ApplicationManager.Instance.Version }
            });
        }

        private string GetTiming(DateTime time)
        {
            // Elapsed milliseconds as a string; for example, 2.5 s gives "2500".
            return DateTime.Now.Subtract(time).TotalMilliseconds.ToString();
        }
        
        private void OnApplicationPause(bool pauseStatus)
        {
            _applicationPaused = pauseStatus;
            if (pauseStatus)
            {
                // On pause, both durations are logged and the timers then restart on resume,
                // which also times the current scene again under its name.
                LogSceneTime();
                LogApplicationTime();
                _previousSceneName = string.Empty;
            }
            else
            {
                _applicationTimeStart = DateTime.Now;
                _sceneTimeStart = DateTime.Now;
                _previousSceneName = Application.loadedLevelName;
            }
        }
        
        public void OnDestroy()
        {
            _applicationIsQuitting = true;
            // Skips the scene time while paused, because the pause already logged it and the clock
            // has not restarted.
            if (!_applicationPaused)
            {
                LogSceneTime();   
            }
            LogApplicationTime();
        }

        public void RatePopupShow()
        {
            // The rating events share one event name and are told apart by their keys.
            Analytics.CustomEvent("Application rating", new Dictionary<string, object>
            {
                { "Show", "Show rate popup" }
            });
        }

        public void RatePopupClose()
        {
            Analytics.CustomEvent("Application rating", new Dictionary<string, object>
            {
                { "Close", "Close rate popup" }
            });
        }

        public void RatePopupSubmit(RateSubmit rateSubmit)
        {
            Analytics.CustomEvent("Application rating", new Dictionary<string, object>
            {
                { "Scene quality", rateSubmit.SceneQuality.ToString() },
                { "Interface usability", rateSubmit.InterfaceUsability.ToString() }
            });
        }

        public void IapStoryModeClicked()
        {
            Analytics.CustomEvent("In-App Purchase", new Dictionary<string, object>
            {
                { "Click", "Story mode button" }
            });
        }
        
        public void IapBuyPopupShow()
        {
            Analytics.CustomEvent("In-App Purchase", new Dictionary<string, object>
            {
                { "Show", "Buy popup" }
            });
        }

        public void IapBuyPopupClose()
        {
            Analytics.CustomEvent("In-App Purchase", new Dictionary<string, object>
            {
                { "Close", "Buy popup" }
            });
        }

        public void IapThanksPopupShow()
        {
            Analytics.CustomEvent("In-App Purchase", new Dictionary<string, object>
            {
                { "Show", "Thanks popup" }
            });
        }

        public void IapThanksPopupClose()
        {
            Analytics.CustomEvent("In-App Purchase", new Dictionary<string, object>
            {
                { "Close", "Thanks popup" }
            });
        }

        public void IapBuyPopupSubmit()
        {
            Analytics.CustomEvent("In-App Purchase", new Dictionary<string, object>
            {
                { "Buy", "Buy popup" }
            });
        }
        
        public void IapThanksPopupSubmit()
        {
            Analytics.CustomEvent("In-App Purchase", new Dictionary<string, object>
            {
                { "Submit", "Thanks popup" }
            });
            // Each thanks-popup submit also records a fixed 2.0 USD transaction under the product
            // id "SubmitBuy".
            Analytics.Transaction("SubmitBuy", 2.0m, "USD");
        }
    }
}
