/*
 * Shows and changes one setting stored on ApplicationData, reached by reflection through the
 * property named in ApplicationDataProperty. Start reads the current value and subscribes to
 * language and data changes so the label stays current, and OnDestroy removes both handlers.
 * ChangeOptionValue checks the chosen OptionValue and writes it back through the same property. It
 * then sets the label from the matching OptionListElement.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ZenteNo.Core;
using ZenteNo.Gps;
using ZenteNo.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace ZenteNo.UI.Options
{
    [DisallowMultipleComponent]
    public class SelectOption : MonoBehaviour
    {
        public Text ValueText;
        public string ApplicationDataProperty;
        public List<OptionListElement> Options;

        private string _selectedOption;
        private ApplicationData _applicationData;

        void Start()
        {
            TranslationManager.Instance.LanguageChenged += LanguageChenged;

            _applicationData = ApplicationData.Instance;
            _applicationData.DataChanged += LanguageChenged;
            LanguageChenged();
        }

        void OnDestroy()
        {
            TranslationManager.Instance.LanguageChenged -= LanguageChenged;
            ApplicationData.Instance.DataChanged -= LanguageChenged;
        }

        /// <summary>
        /// ApplicationDataProperty must name a public string property of ApplicationData. Otherwise
        /// GetProperty returns null or the cast fails, and this throws.
        /// </summary>
        void LanguageChenged()
        {
            _selectedOption = (string)_applicationData.GetType().GetProperty(ApplicationDataProperty).GetValue(_applicationData, null);
            SetValueLabel();
        }

        void SetValueLabel()
        {
            if (ValueText == null)
            {
                return;
            }
            if (Options == null)
            {
                ValueText.text = _selectedOption;
                return;
            }
            // With no match, the raw value is shown: a stored value that has no entry in Options
            // appears unchanged.
            OptionListElement option = Options.Find(o => o.Value == _selectedOption);
            ValueText.text = option == null ? _selectedOption : option.GetLabel();
        }

        public void ChangeOptionValue(OptionValue selectedOption)
        {
            if (selectedOption == null)
            {
                throw new Exception("Selected option dont have OptionValue component");
            }
            // Choosing the current value again skips every check and the write.
            if (_selectedOption == selectedOption.Value)
            {
                return;
            }

            // Each check shows its alert and ends the call, leaving the stored value unchanged.
            // Automatic needs location service support and a position within range.
            if (selectedOption.Value == "Gyroscope" && !SystemInfo.supportsGyroscope)
            {
                ApplicationManager.Instance.ShowGyroscopeAlert();
                return;
            }
            if (selectedOption.Value == "Automatic" && !SystemInfo.supportsLocationService)
            {
                ApplicationManager.Instance.ShowGpsAlert();
                return;
            }
            if (selectedOption.Value == "Automatic" && !isInLOcation())
            {
                ApplicationManager.Instance.ShowGpsOutLocationAlert();
                return;
            }

            _selectedOption = selectedOption.Value;
            _applicationData.GetType().GetProperty(ApplicationDataProperty).SetValue(_applicationData, _selectedOption, null);
            SetValueLabel();
        }

        /// <summary>
        /// Returns false when the sensor gives no position. Otherwise it checks the position
        /// against the scene position and SceneRange.
        /// </summary>
        private bool isInLOcation()
        {
            GpsPosition position = new GpsPosition(SensorsManager.Instance.GetLocationData());
            if (position.IsNull())
            {
                return false;
            }
            return GpsPositionManager.IsInRange(SceneManager.Instance.Position, position, SceneManager.Instance.SceneRange);
        }
    }
}
