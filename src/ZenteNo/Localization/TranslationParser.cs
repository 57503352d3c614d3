using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ZenteNo.Helpers;

namespace ZenteNo.Localization
{
	public class TranslationParser
	{
		#region Singleton

		private static TranslationParser _instance;

		private TranslationParser()
		{
		}

		/// <summary>
		/// Reference to current instance of this class.
		/// </summary>
		public static TranslationParser Instance
		{
			get { return _instance ?? (_instance = new TranslationParser()); }
		}


		/// <summary>
		/// Loads XML file and parses it for Language elements.
		/// </summary>
		/// <param name="url">
		/// XML directory.
		/// </param>
		/// <returns>
		/// List of Language elements.
		/// </returns>
		public List<LanguageElement> ParseXml(string url)
		{
			// A null or empty URL returns null, while an unreachable URL returns an empty list.
			if (string.IsNullOrEmpty(url))
				return null;

			XmlDocument xmlDocument = XmlHelper.LoadXml(url);
			// Only translation elements that are children of a language element anywhere in the
			// document are read.
			XmlNodeList xmlTranslations = xmlDocument.SelectNodes("//language/translation");

			// Nodes without a non-empty key attribute or with empty inner text are dropped; order
			// of the file is kept.
			return (from xmlTranslation in xmlTranslations.Cast<XmlNode>()
					where IsCorrectXml(xmlTranslation)
					let translation = xmlTranslation.InnerText
					let translationKey = XmlHelper.GetXmlAttributeText(xmlTranslation, "key")
					select new LanguageElement(translation, translationKey)).ToList();
		}


		/// <summary>
		/// Checks whether xml translation node format is correct(contains translation text and translation key).
		/// </summary>
		/// <param name="xmlTranslation">
		/// Xml translation node to check.
		/// </param>
		/// <returns>
		/// If xml node is correct, returns true, if not returns false.
		/// </returns>
		private bool IsCorrectXml(XmlNode xmlTranslation)
		{
			return HaveKey(xmlTranslation) && HaveTranslationText(xmlTranslation);
		}

		/// <summary>
		/// Checks whether xml node have translation key(attribute).
		/// </summary>
		/// <param name="xmlTranslation">
		/// Translation node to check.
		/// </param>
		/// <returns>
		/// If it have key returns true if not returns false.
		/// </returns>
		private bool HaveKey(XmlNode xmlTranslation)
		{
			return XmlHelper.HaveAttribute(xmlTranslation, "key");
		}

		/// <summary>
		/// Checks whether node have translation text. Returns true if there's a text, if not returns false.
		/// </summary>
		/// <param name="xmlTranslation">
		/// Xml node to check.
		/// </param>
		/// <returns>
		/// True if there's a text, false if there isn't.
		/// </returns>
		private bool HaveTranslationText(XmlNode xmlTranslation)
		{
			// InnerText joins all descendant text, so nested markup is flattened into plain text.
			return !string.IsNullOrEmpty(xmlTranslation.InnerText);
		}
		#endregion
	}
}
