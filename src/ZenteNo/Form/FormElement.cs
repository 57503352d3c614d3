using System;
using UnityEngine.UI;

namespace ZenteNo.Form
{
    /// <summary>
    /// One field of a Form: the key its text is handed over under, the input the visitor types in,
    /// and the rule the form checks.
    /// </summary>
    [Serializable]
    public class FormElement
    {
        public string Key;
        public InputField Input;
        public Validator Validator;
    }
}
