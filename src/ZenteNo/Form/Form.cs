using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using UnityEngine;
using ZenteNo.Localization;
using ZenteNo.UI;

namespace ZenteNo.Form
{
    /// <summary>
    /// A form on its GameObject: each field hands over the text of its input under its key, after
    /// the field's Validator has accepted it.
    /// </summary>
    [DisallowMultipleComponent]
    public class Form : MonoBehaviour
    {
        public List<FormElement> Fields;
        public LanguageElement InvalidEmailInfo;
        public LanguageElement ThanksInfo;

        /// <summary>
        /// The first field that fails its rule shows the alert, and the form is not valid.
        /// </summary>
        public bool ValidForm()
        {
            foreach (var field in Fields)
            {
                if (field.Validator == Validator.Email && !Regex.IsMatch(field.Input.text, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
                {
                    Alert.Show(TranslationManager.Instance.GetTranslation(InvalidEmailInfo));
                    return false;
                }
            }
            return true;
        }

        public NameValueCollection GetFormData()
        {
            var data = new NameValueCollection();
            foreach (var field in Fields)
            {
                data.Add(field.Key, field.Input.text);
            }
            return data;
        }

        public void Clear()
        {
            foreach (var field in Fields)
            {
                field.Input.text = string.Empty;
            }
        }

        public void ShowThanksInfo()
        {
            Alert.Show(TranslationManager.Instance.GetTranslation(ThanksInfo));
        }
    }
}
