using System;

namespace ZenteNo.Localization
{
	/// <summary>
	/// Class that represents language element that can be obtained from XML language file.
	/// </summary>
	[Serializable]
	public class LanguageElement
	{
		/// <summary>
		/// XML element text that represents original text value on default screen language.
		/// </summary>
		public string Text;

		/// <summary>
		/// Text original key that can be obtained from XML.
		/// </summary>
		public string TranslationKey;

		/// <summary>
		/// A parameterless constructor is needed for XmlSerializer when reading and writing the
		/// cached language file.
		/// </summary>
		public LanguageElement()
		{

		}

		public LanguageElement(string text, string translationKey)
		{
			Text = text;
			TranslationKey = translationKey;
		}
	}
}
