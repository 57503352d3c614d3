using ZenteNo.Core;
using ZenteNo.Helpers;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ZenteNo.Localization
{
	public class TranslationManager
	{
		#region Singleton

		private static TranslationManager _instance;
		public event UnityAction LanguageChenged;

		/// <summary>
		/// When no language is saved, the system language name is stored, so language files are
		/// named after SystemLanguage values.
		/// </summary>
		private TranslationManager()
		{
			_languageParser = TranslationParser.Instance;
			_applicationData = ApplicationData.Instance;

			if (String.IsNullOrEmpty(_applicationData.Language))
				_applicationData.Language = Application.systemLanguage.ToString();

			// Any ApplicationData change fires this handler; OnLanguageChanged ignores changes
			// that leave the language as it is.
			_applicationData.DataChanged += OnLanguageChanged;
			Language = _applicationData.Language;

			_applicationManager = ApplicationManager.Instance;

			// Translations load synchronously from the server during construction, so the first
			// Instance access can block on network I/O.
			LoadTranslations();
		}

		#endregion

		/// <summary>
		/// Tells what language are we using now.
		/// </summary>
		public string Language { get; private set; } 

		#region Private fields

		private List<LanguageElement> _translations;

		private readonly ApplicationManager _applicationManager;
		private readonly ApplicationData _applicationData;
		private readonly TranslationParser _languageParser;

		#endregion

		/// <summary>
		/// Reference to a current instance of this class.
		/// </summary>
		public static TranslationManager Instance
		{
			// Created lazily on first access; there is no way to drop the instance afterwards.
			get
			{
				Initialize();
				return _instance;
			}
		}

		public static void Initialize()
		{
			if(_instance == null)
				_instance = new TranslationManager();
		}

		/// <summary>
		/// Changes current language.
		/// </summary>
		private void OnLanguageChanged()
		{
			if (Language == _applicationData.Language)
				return;

			Language = _applicationData.Language;
			LoadTranslations();

			// Listeners are told only after _translations already holds the new language.
			if (LanguageChenged != null)
				LanguageChenged();
		}

		/// <summary>
		/// Loads current languages.
		/// </summary>
		private void LoadTranslations()
		{
			// The default language is always fetched first so it can fill keys the chosen language
			// lacks.
			List<LanguageElement> defaultList = GetTranslationsList(_applicationManager.DefaultLanguage);

			if (_applicationManager.DefaultLanguage == Language)
			{
				_translations = defaultList;
				return;
			}

			List<LanguageElement> languageList = GetTranslationsList(Language);

			// With no default translations, the chosen language is used alone, and may be null if
			// neither server nor cache had it.
			if (defaultList == null || defaultList.Count == 0)
			{
				_translations = languageList;
				return;
			}

			// Default entries are overwritten in place by key, so the merged list contains default
			// keys plus any extra keys of the chosen language.
			_translations = OverrideTranslationsList(defaultList, languageList);
		}

		/// <summary>
		/// Gets XML file translations.
		/// </summary>
		/// <param name="language">
		/// Language that needs to be loaded.
		/// </param>
		/// <returns>
		/// List of all Translations definded in XML file
		/// </returns>
		private List<LanguageElement> GetTranslationsList(string language)
		{
			string fullPath = Application.persistentDataPath + "/" + language + ".dat";
			// Server file names are the language name with .xml appended to AppServerUrl, which
			// must end with a separator.
			List<LanguageElement> xmlList = _languageParser.ParseXml(_applicationManager.AppServerUrl + language + ".xml");

			// An empty or unreachable server file falls back to the last saved copy on the device;
			// a null result from ParseXml throws here.
			if (xmlList.Count == 0)
				return LoadTranslationsList(fullPath);

			// Every successful download overwrites the device copy so it is available offline
			// later.
			SaveTranslationsList(xmlList, fullPath);
			return xmlList;
		}

		/// <summary>
		/// Saves language into file system.
		/// </summary>
		/// <param name="translationsList">
		/// Language to save.
		/// </param>
		/// <param name="fullPath">
		/// File directory.
		/// </param>
		private void SaveTranslationsList(List<LanguageElement> translationsList, string fullPath)
		{
			if (translationsList == null || string.IsNullOrEmpty(fullPath))
				return;

			var serializer = new System.Xml.Serialization.XmlSerializer(typeof(List<LanguageElement>));
			// If serializing throws, the stream is left open, which can keep the file locked.
			var file = System.IO.File.Create(fullPath);
			serializer.Serialize(file, translationsList);
			file.Close();
		}

		/// <summary>
		/// Returns languages that were previously saved.
		/// </summary>
		/// <param name="fullPath">
		/// Language file directory.
		/// </param>
		/// <returns>
		/// Languages that were previously saved.
		/// </returns>
		private List<LanguageElement> LoadTranslationsList(string fullPath)
		{
			// Returns null, not an empty list, when nothing was cached for this language.
			if (!System.IO.File.Exists(fullPath))
				return null;

			var serializer = new System.Xml.Serialization.XmlSerializer(typeof(List<LanguageElement>));

			var file = System.IO.File.Open(fullPath, System.IO.FileMode.Open);
			List<LanguageElement> list;
			try
			{
				list = (List<LanguageElement>)serializer.Deserialize(file);
			}
			catch
			{
				// A damaged cache file yields an empty list, so lookups return default text
				// instead of throwing.
				list = new List<LanguageElement>();
			}

			file.Close();
			return list;
		}

		/// <summary>
		/// Rewrite default languge translations with current (if current language isn't default language, than default language translations should be rewrited).
		/// </summary>
		/// <param name="listToOverride">
		/// Language that needs to be overwritten.
		/// </param>
		/// <param name="overwritingList">
		/// Language that will overwrite other language.
		/// </param>
		/// <returns>
		/// Languages that lack translations are taken from default language.
		/// </returns>
		private List<LanguageElement> OverrideTranslationsList(List<LanguageElement> listToOverride, List<LanguageElement> overwritingList)
		{
			if (overwritingList == null)
				return listToOverride;

			foreach (var element in overwritingList)
			{
				// With duplicate keys only the first match in the default list is changed.
				LanguageElement result = listToOverride.Find(t => t.TranslationKey == element.TranslationKey);

				if (result == null)
				{
					listToOverride.Add(element);
					continue;
				}

				result.Text = element.Text;
			}

			return listToOverride;
		}


		/// <summary>
		/// Returns language translation that is related with passed language element.
		/// </summary>
		/// <param name="element">
		/// Language element to search.
		/// </param>
		/// <returns>
		/// Returns related translation if languge element is null returns empty string.
		/// </returns>
		public string GetTranslation(LanguageElement element)
		{
			if (element == null)
				return string.Empty;

			return GetTranslation(element.TranslationKey, element.Text);
		}

		/// <summary>
		/// Returns language translation that is related with key parameter.
		/// </summary>
		/// <param name="translationKey">
		/// Key to search in xml file.
		/// </param>
		/// <param name="defaultText">
		/// Language element text that shuld use if not resoult is found.
		/// </param>
		/// <returns>
		/// If resoult found returns translation if not returns default translation.
		/// </returns>
		public string GetTranslation(string translationKey, string defaultText)
		{
			// Without loaded translations or a key, the caller's own default text is shown.
			if (_translations.IsNullOrEmpty() || String.IsNullOrEmpty(translationKey))
				return defaultText;

			LanguageElement searchResault = _translations.Find(t => t.TranslationKey == translationKey);

			return ReturnTranslation(searchResault, defaultText);
		}

		protected string ReturnTranslation(LanguageElement searchResault, string defaultText)
		{
			// An entry with empty text counts as missing, so the default text is used.
			if (searchResault == null || String.IsNullOrEmpty(searchResault.Text))
				return defaultText;

			return searchResault.Text;
		}
	}
}
