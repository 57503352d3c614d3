/*
 * Rewrites the sibling Text component in upper, lower or title case. Setup is lazy, so
 * TransformText works even before Start. When a TextTranslation component exists, setup hooks its
 * TranslationCompleted so each new translation is transformed again. TransformCompleded fires
 * after every rewrite.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;
using ZenteNo.Localization.UI;

namespace ZenteNo.UI
{
    [RequireComponent(typeof(Text))]
    [AddComponentMenu("UI/TextTransform")]
    [DisallowMultipleComponent]
    public class TextTransform : MonoBehaviour
    {
        public enum Type
        {
            ToUpperCase = 0,
            ToLowerCase = 1,
            ToTitleCase = 2
        }

        public Type TextTransformType;

        private Text _textComponent;
        private string _text;
        private bool _initialized;

        public event UnityEngine.Events.UnityAction TransformCompleded;

        void Start()
        {
            if (!_initialized)
                Initialize();
            TransformText();
        }

        private void Initialize()
        {
            _initialized = true;
            _textComponent = GetComponent<Text>();
            AddUiTextTranslationCompletedEvent();
        }

        private void AddUiTextTranslationCompletedEvent()
        {
            TextTranslation uiTextTranslation = GetComponent<TextTranslation>();
            if (uiTextTranslation != null)
            {
                uiTextTranslation.TranslationCompleted += TransformText;
            }
        }

        public void TransformText()
        {
            if (!_initialized)
            {
                Initialize();
            }

            switch (TextTransformType)
            {
                case Type.ToUpperCase:
                    // ToUpper and ToLower use the current culture, unlike TitleCase, which uses a
                    // fixed culture.
                    _text = _textComponent.text.ToUpper();
                    break;
                case Type.ToLowerCase:
                    _text = _textComponent.text.ToLower();
                    break;
                case Type.ToTitleCase:
                    _text = TitleCase();
                    break;
                // Reached only for integers cast outside the three members, and leaves the text as
                // it is.
                default:
                    _text = _textComponent.text;
                    break;
            }

            _textComponent.text = _text;

            if (TransformCompleded != null)
            {
                TransformCompleded();
            }
        }

        /// <summary>
        /// Lowercases first because TextInfo.ToTitleCase leaves all-capital words unchanged: HELLO
        /// WORLD becomes hello world, then Hello World. A fixed en-US culture without user
        /// overrides keeps the result independent of device settings.
        /// </summary>
        private string TitleCase()
        {
            var cultureInfo = new CultureInfo("en-US", false);
            var textInfo = cultureInfo.TextInfo;
            return textInfo.ToTitleCase(_textComponent.text.ToLower());
        }
    }
}
