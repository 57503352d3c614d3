/*
 * Fills a panel from a SceneInfoElement and fades it in and out through its CanvasGroup alpha.
 * Enabling the object calls UpdateData, which fills the header, content, footer and social buttons
 * in turn; each step skips fields left unassigned and hides sub-objects whose data is empty. Show
 * and Hide run LeanTween alpha tweens, with _visible keeping repeated calls from restarting a
 * fade, and Hide deactivates the object once its fade completes. ShowFull and ShowSmall only set
 * SceneInfoManager's full-screen flag and hand the display over to that manager.
 */
using ZenteNo.UI;
using ZenteNo.UI.Prefabs;
using UnityEngine;
using UnityEngine.UI;

namespace ZenteNo.Interaction
{
    #region RequireComponent

    // Alpha reads and writes this CanvasGroup, which Initialize fetches during Awake.
    [RequireComponent(typeof(CanvasGroup))]

    #endregion
    [DisallowMultipleComponent]
    public class InfoWindow : MonoBehaviour
    {
        #region Public Variables

        public GameObject PanelContainer;
        public GameObject HeaderContainer;

        public CoverImage MainImage;

        public LayoutElement ContentLayout;

        public Text Title;
        public Text Description;

        public GameObject FooterContainer;
        public Image FooterIcon;
        public Text FooterText;

        public OpenUrl FacebookButton;
        public OpenUrl GooglePlusButton;
        public OpenUrl TwitterButton;

        public SceneInfoElement InfoData;

        /// <summary>
        /// Works only after Initialize has cached _canvasGroup.
        /// </summary>
        public float Alpha
        {
            get { return _canvasGroup.alpha; }

            set { _canvasGroup.alpha = value; }
        }
        
        #endregion

        #region Private Variables

        private CanvasGroup _canvasGroup;
        private TextTransform _textTransform;

        /// <summary>
        /// Lets Initialize run its body at most once.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// Holds the state requested by the last Show or Hide, not the current alpha; it changes
        /// before the fade finishes.
        /// </summary>
        private bool _visible;

        /// <summary>
        /// Seconds the parameterless Hide waits before fading; FadeTime is the length of each fade
        /// in seconds.
        /// </summary>
        public float HideDelay = 5f;
        public float FadeTime = 1f;

        #endregion

        #region Monobehaviours

        // Use this for initialization
        private void Awake()
        {
            Initialize();
        }

        #endregion

        #region Private Methods

        private void Initialize()
        {
            if (_initialized)
                return;

            _initialized = true;

            _canvasGroup = GetComponent<CanvasGroup>();

            // Starts transparent and inactive so the first Show fades up from 0.
            Alpha = 0;
            gameObject.SetActive(false);

            if (Title == null)
                return;

            // Cached only when Title is assigned; SetContentTitle skips the transform while this
            // is null.
            _textTransform = Title.GetComponent<TextTransform>();
        }

        private void OnEnable()
        {
            UpdateData();
        }

        public void UpdateData()
        {
            // With no data the window switches itself back off and no part is filled.
            if (InfoData == null)
            {
                gameObject.SetActive(false);
                return;
            }
            SetHeader();
            SetContent();
            SetFooter();
            SetSocialButtons();
        }

        private void SetHeader()
        {
            SetHeaderImage();
            SetHeaderContainer();
        }

        private void SetHeaderImage()
        {
            if (MainImage == null)
                return;

            MainImage.sprite = InfoData.Image;
        }

        private void SetHeaderContainer()
        {
            if (HeaderContainer == null)
                return;

            // The header shows only when the data carries an image.
            HeaderContainer.SetActive(InfoData.Image != null);
        }

        private void SetContent()
        {
            SetContentLayout();
            SetContentTitle();
            SetContentDescription();
        }

        /// <summary>
        /// Refills everything except the social buttons, and unlike UpdateData it needs InfoData to
        /// be set already.
        /// </summary>
        public void SetAllContent()
        {
            SetHeader();
            SetContent();
            SetFooter();
        }

        private void SetContentLayout()
        {
            if (ContentLayout == null)
                return;
        }

        private void SetContentTitle()
        {
            if (Title == null)
                return;

            Title.text = InfoData.GetTitle();

            // Runs only after the new text is assigned and only when it is non-empty.
            if (_textTransform == null || string.IsNullOrEmpty(Title.text))
                return;

            _textTransform.TransformText();
        }

        private void SetContentDescription()
        {
            if (Description == null)
                return;

            Description.text = InfoData.GetDescription();
        }

        private void SetFooter()
        {
            SetFooterIcon();
            SetFooterText();
            SetFooterContainer();
        }

        private void SetFooterIcon()
        {
            if (FooterIcon == null)
                return;

            FooterIcon.sprite = InfoData.FooterIcon;
            FooterIcon.gameObject.SetActive(InfoData.FooterIcon != null);
        }

        private void SetFooterText()
        {
            if (FooterText == null)
                return;

            FooterText.text = InfoData.GetFooterText();
            // The text object is hidden when the resolved footer text is empty.
            FooterText.gameObject.SetActive(!string.IsNullOrEmpty(FooterText.text));
        }

        private void SetFooterContainer()
        {
            if (FooterContainer == null)
                return;

            // Must run after SetFooterText, since it reads the text just assigned; with no icon
            // and empty text the whole footer hides.
            FooterContainer.SetActive((FooterText != null && !string.IsNullOrEmpty(FooterText.text)) || InfoData.FooterIcon != null);
        }

        private void SetSocialButtons()
        {
            SetFacebookButton();
            SetGooglePlusButton();
            SetTwitterButton();
        }

        private void SetFacebookButton()
        {
            if (FacebookButton == null)
                return;

            FacebookButton.Url = InfoData.Facebook;
            // Each button receives its URL and shows only when that URL is non-empty; the other
            // two buttons follow the same pattern.
            FacebookButton.gameObject.SetActive(!string.IsNullOrEmpty(InfoData.Facebook));
        }

        private void SetGooglePlusButton()
        {
            if (GooglePlusButton == null)
                return;

            GooglePlusButton.Url = InfoData.GooglePlus;
            GooglePlusButton.gameObject.SetActive(!string.IsNullOrEmpty(InfoData.GooglePlus));
        }

        private void SetTwitterButton()
        {
            if (TwitterButton == null)
                return;

            TwitterButton.Url = InfoData.Twitter;
            TwitterButton.gameObject.SetActive(!string.IsNullOrEmpty(InfoData.Twitter));
        }

        public void ShowFull()
        {
            // While the options menu is open, ShowFull hides instead; Hide then proceeds even in
            // full screen because the menu is active.
            if (InitializeSinglePrefabInstance.OptionsMenuActive)
            {
                Hide();
                return;
            }

            SceneInfoManager.Instance.IsFullScreen = true;
            SceneInfoManager.Instance.InitializeInfoWindow();
            SceneInfoManager.Instance.InfoWindowShow();
        }

        public void ShowSmall()
        {
            SceneInfoManager.Instance.IsFullScreen = false;
            SceneInfoManager.Instance.InitializeInfoWindow();
            SceneInfoManager.Instance.InfoWindowShow();
        }

        public void Show()
        {
            // Ignored when already visible or while the options menu is open.
            if (_visible || InitializeSinglePrefabInstance.OptionsMenuActive)
                return;

            gameObject.SetActive(true);
            _visible = true;

            // Cancelling first stops a pending delayed fade-out from overriding this one; starting
            // from the current alpha keeps a half-faded window smooth, e.g. 0.4 rises to 1 over
            // FadeTime.
            LeanTween.cancel(gameObject);
            LeanTween.value(gameObject, SetAlpha, Alpha, 1f, FadeTime).setEase(LeanTweenType.easeOutCubic);
        }

        private void SetAlpha(float value)
        {
            Alpha = value;
        }

        public void Hide()
        {
            Hide(HideDelay);
        }

        public void Hide(float hideDelay)
        {
            // Skipped when already hidden, or in full screen unless the options menu is open.
            if (!_visible || (SceneInfoManager.Instance.IsFullScreen && !InitializeSinglePrefabInstance.OptionsMenuActive))
                return;

            _visible = false;

            // Waits hideDelay, then fades to 0 and deactivates; with the defaults of 5 and 1 the
            // window is gone 6 seconds after Hide, unless Show cancels it first.
            LeanTween.value(gameObject, SetAlpha, Alpha, 0f, FadeTime).setEase(LeanTweenType.easeOutCubic).setDelay(hideDelay).setOnComplete(Deactive);

            // The full-screen flag clears at once, before the fade has even started.
            SceneInfoManager.Instance.IsFullScreen = false;
        }

        private void Deactive()
        {
            gameObject.SetActive(false);
        }

        #endregion
    }
}
