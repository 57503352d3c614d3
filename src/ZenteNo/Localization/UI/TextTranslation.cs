using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ZenteNo.Localization.UI
{
	/// <summary>
	/// Component that is used for translating text.
	/// </summary>
	[DisallowMultipleComponent]
	[RequireComponent(typeof(Text))]
	[AddComponentMenu("Localization/TextTranslation")]
	public class TextTranslation : MonoBehaviour
	{
		#region Private fields

		/// <summary>
		/// Search key to search language translation.
		/// </summary>
		public string TranslationKey;

		/// <summary>
		/// Language manager.
		/// </summary>
		private TranslationManager _translationManager;

		/// <summary>
		/// Text component ref.
		/// </summary>
		private Text _textComponent;

		/// <summary>
		/// Default text.
		/// </summary>
		private string _defaultText;

		#endregion

		#region Start and destroy

		/// <summary>
		/// Called on first frame.
		/// </summary>
		private void Start()
		{
			_textComponent = GetComponent<Text>();
			// The text set in the editor is kept as the fallback when no translation for the key
			// exists.
			_defaultText = _textComponent.text;

			SetLanguageManager();
		}

		/// <summary>
		/// Sets language translation event listener to ref.
		/// </summary>
		private void SetLanguageManager()
		{
			_translationManager = TranslationManager.Instance;
			// Subscribing keeps this component referenced by the manager until OnDestroy
			// unsubscribes it.
			_translationManager.LanguageChenged += ApplyTranslation;

			ApplyTranslation();
		}


		/// <summary>
		/// Writes the translation into the text.
		/// </summary>
		private void ApplyTranslation()
		{
			// TranslationCompleted fires after each language change as well as on start.
			_textComponent.text = _translationManager.GetTranslation(TranslationKey, _defaultText);
			if (TranslationCompleted != null)
				TranslationCompleted();
		}

		/// <summary>
		/// Called before destroy.
		/// </summary>
		private void OnDestroy()
		{
			// Start may never have run, in which case nothing was subscribed.
			if (_translationManager == null)
				return;

			_translationManager.LanguageChenged -= ApplyTranslation;
		}

		#endregion

		/// <summary>
		/// Invokes on translation complete.
		/// </summary>
		public event UnityAction TranslationCompleted;
	}
}
