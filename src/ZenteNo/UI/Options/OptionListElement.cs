/*
 * Serializable option entry; GetLabel returns Label when Key is null or empty, otherwise the
 * translation of Key, with Label passed as the second argument.
 */
using ZenteNo.Localization;

namespace ZenteNo.UI.Options
{
    [System.Serializable]
    public class OptionListElement
    {
        public string Label;
        public string Value;
        public string Key;

        public OptionListElement(string label, string value, string key)
        {
            Label = label;
            Value = value;
            Key = key;
        }

        public string GetLabel()
        {
            return string.IsNullOrEmpty(Key) ? Label : TranslationManager.Instance.GetTranslation(Key, Label);
        }
    }
}
