/*
 * Runs one persistent manager object, which is created from the "ApplicationManager" resource on
 * first access to Instance and kept across scene loads. Its Awake sets up translation, sends
 * connection data and initializes quality control. On each level load it either stops the delayed
 * rate and in-app-purchase popup timers or, for scenes not named in ApplicationScenes, starts them
 * and applies automatic quality. Popup and form handlers record their outcome in ApplicationData
 * flags and report to analytics or the connection manager. Settings are saved when the app pauses
 * and when this object is destroyed.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Specialized;
using ZenteNo.Connection;
using ZenteNo.Connection.Elements;
using ZenteNo.Form;
using ZenteNo.Gps;
using ZenteNo.Localization;
using ZenteNo.Quality;
using ZenteNo.UI;
using ZenteNo.UI.Popups;
using ZenteNo.UI.Prefabs;
using UnityEngine;
using ZenteNo.CameraRotator;
using ZenteNo.Movement;
using ConnectionManager = ZenteNo.Connection.ConnectionManager;

namespace ZenteNo.Core
{
    public class ApplicationManager : MonoBehaviour
    {
        #region Fields
        static ApplicationManager _instance;
        /// <summary>
        /// Set in OnDestroy so that Initialize will not instantiate a fresh manager if something
        /// reads Instance during teardown.
        /// </summary>
        static bool _applicationIsQuitting;
        public string Version, DefaultLanguage;
        public ApplicationScenes StartingScene;
        public MovementType Movement;
        public CameraRotatorType  CameraRotator;
        public string AppServerUrl, OauthKey;
        /// <summary>
        /// The popup delays are in seconds, as passed to WaitForSeconds.
        /// </summary>
        public int RatePopupDelay, IapPopupDelay, MinMemory;
        public LanguageElement MemoryAlert;
        /// <summary>
        /// ApplicationData.SetDefaults reads these as the starting values for its in-location and
        /// out-of-location slots.
        /// </summary>
        public MovementType InLocationMovement, OutOfLocationMovement;
        public CameraRotatorType InLocationCameraRotator, OutOfLocationCameraRotator;

        /// <summary>
        /// These wrappers read the other singletons' Instance on every access and cache nothing.
        /// </summary>
        ApplicationData _applicationData
        {
            get { return ApplicationData.Instance; }
        }
        AnalyticsManager _analyticsManager
        {
            get { return AnalyticsManager.Instance; }
        }
        ConnectionManager _connectionManager
        {
            get { return ConnectionManager.Instance; }
        }
        TranslationManager _translationManager
        {
            get { return TranslationManager.Instance; }
        }
        QualityController _qualityController
        {
            get { return QualityController.Instance; }
        }
        #endregion Fields

        #region Properties
        public static ApplicationManager Instance
        {
            get
            {
                // Can still return null when creation is refused because the quitting flag is set.
                Initialize();
                return _instance;
            }
        }
        #endregion Properties

        #region Monobehaviours
        void Awake()
        {
            // The first instance survives scene loads. Any later copy destroys itself, so only one
            // manager runs.
            if (_instance == null)
            {
                DontDestroyOnLoad(gameObject);
                _instance = this;
                InitializeManager();
            }
            else if (_instance != this)
            {
                Destroy(gameObject);
            }
        }
        #endregion Monobehaviours

        #region Methods
        public static void Initialize()
        {
            if (_instance != null || _applicationIsQuitting)
                return;

            // Instantiate runs the new object's Awake at once, and that Awake assigns _instance
            // before this method returns. Renaming drops the "(Clone)" suffix Unity adds.
            var managerObject = Instantiate(Resources.Load("ApplicationManager"));

            if (managerObject != null)
                managerObject.name = "ApplicationManager";
        }

        /// <summary>
        /// Translation is initialized before the connection data is sent and quality control is set
        /// up.
        /// </summary>
        void InitializeManager()
        {
            TranslationManager.Initialize();
            _connectionManager.SendData();
            QualityController.Initialize();
        }

        public void ShowGyroscopeAlert()
        {
            Alert.Show(_translationManager.GetTranslation("info_gyroscope_alert", "Your device doesn't support gyroscope. This viewing mode is available for devices with gyroscope."));
        }

        public void ShowGpsAlert()
        {
            Alert.Show(_translationManager.GetTranslation("info_gps_alert", "Your GPS is off. Turn it on to visit the scene in geolocated mode."));
        }

        public void ShowGpsOutLocationAlert()
        {
            Alert.Show(_translationManager.GetTranslation("info_gps_out_location_alert", "GPS mode runs only in the real historic location. Visit this real place and explore Zenteno's full potential."));
        }
        #endregion Methods

        #region Time triggers
        void OnLevelWasLoaded(int level)
        {
            // Scenes whose name matches an ApplicationScenes member pause the popup timers. Every
            // other scene restarts them and reapplies automatic quality.
            if (IsLoadedSceneInApplicationScenes())
            {
                StopTiming();
            }
            else
            {
                StartTiming();
                _qualityController.AutoQuality();
            }
        }

        void StartTiming()
        {
            // Coroutines are started by string name because StopCoroutine(string) stops only
            // coroutines started through the string overload.
            CheckRatePopupStarting();
            CheckIapPopupStarting();
        }

        void StopTiming()
        {
            StopCoroutine("ShowRatePopup");
            StopCoroutine("ShowIapPopup");
        }

        void CheckRatePopupStarting()
        {
            // RateShowed is not saved, so in a later session this timer starts again unless
            // RateSubmited was saved as true.
            if (_applicationData.RateShowed || _applicationData.RateSubmited)
                return;

            StartCoroutine("ShowRatePopup");
        }

        void CheckIapPopupStarting()
        {
            if (_applicationData.IapShowed)
                return;

            StartCoroutine("ShowIapPopup");
        }

        IEnumerator ShowRatePopup()
        {
            yield return new WaitForSeconds(RatePopupDelay);

            // Checked again after the wait, since a timer started in an earlier level may have
            // shown it meanwhile.
            if (_applicationData.RateShowed)
                yield break;

            _applicationData.RateShowed = true;
            _analyticsManager.RatePopupShow();
            SinglePrefabInstance.GetPrefab("RatePopup");
        }

        IEnumerator ShowIapPopup()
        {
            // EnabledIapPopup also refuses to show the popup once the email form has been
            // submitted.
            yield return new WaitForSeconds(IapPopupDelay);

            if (_applicationData.IapShowed)
                yield break;

            EnabledIapPopup();
        }
        #endregion Time triggers

        #region Popups
        public void SubmitRatePopup(RateSubmit rateSubmit)
        {
            // An invalid submission leaves the popup open and records nothing.
            if (!rateSubmit.IsValid())
                return;

            _applicationData.RateSubmited = true;
            _analyticsManager.RatePopupSubmit(rateSubmit);
            Destroy(rateSubmit.gameObject);
        }

        public void EnabledIapPopup()
        {
            if (_applicationData.IapSubmited)
                return;

            _applicationData.IapShowed = true;
            SinglePrefabInstance.GetPrefab("InAppPurchasePopup");
        }

        public void BuyIapPopup()
        {
            // Only the first buy press is reported, and none at all after the email form has been
            // submitted.
            if (_applicationData.IapBuyed || _applicationData.IapSubmited)
                return;

            _applicationData.IapBuyed = true;
            _analyticsManager.IapBuyPopupSubmit();
        }

        public void SubmitIapPopup(Form.Form form)
        {
            // Does nothing once submitted or when validation fails. The email comes from the
            // form's "Email" field.
            if (_applicationData.IapSubmited || !form.ValidForm())
                return;

            NameValueCollection data = form.GetFormData();
            string email = data.Get("Email");

            _connectionManager.SendEmail(email);

            // Set after SendEmail is called; the property setter raises DataChanged.
            _applicationData.IapSubmited = true;
            _analyticsManager.IapThanksPopupSubmit();
            Destroy(form.gameObject);
        }
        #endregion Popups

        #region Actions
        public void SubmitYourLocation(Form.Form form)
        {
            if (!form.ValidForm())
                return;

            NameValueCollection data = form.GetFormData();
            var element = new ProposedLocationElement(data);

            _connectionManager.SendLocation(element);

            // The form is hidden and cleared rather than destroyed, so it can be shown again.
            form.gameObject.SetActive(false);
            form.Clear();
            form.ShowThanksInfo();
        }
        #endregion Actions

        #region Helpers
        bool IsLoadedSceneInApplicationScenes()
        {
            var scenes = Enum.GetNames(typeof(ApplicationScenes));

            // The loaded scene name is matched exactly, including case, against the
            // ApplicationScenes member names.
            return scenes.Contains(Application.loadedLevelName);
        }

        void OnApplicationPause(bool pauseStatus)
        {
            // Saves only when the app is pausing (true), not when it resumes.
            if (pauseStatus)
                ApplicationData.Save();
        }

        void OnDestroy()
        {
            ApplicationData.Save();
            ConnectionManager.Instance.CacheData();
            // Set last, so Initialize refuses to create a replacement manager from this point on.
            _applicationIsQuitting = true;
        }
        #endregion Helpers
    }
}
