/*
 * Holds the string value a UI option stands for, which SelectOption.ChangeOptionValue reads.
 */
using UnityEngine;

namespace ZenteNo.UI.Options
{
    [DisallowMultipleComponent]
    public class OptionValue : MonoBehaviour
    {
        public string Value;
    }
}
