/*
 * Turns individual components on or off to match the current quality level. Each QualityStruct in
 * QualityFolds holds one flag per entry in Components. The work is redone whenever ApplicationData
 * reports a change with a different quality.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenteNo.Core;
using UnityEngine;

namespace ZenteNo.Quality
{
    [DisallowMultipleComponent]
    public class GameObjectQuality : MonoBehaviour
    {
        public List<QualityStruct> QualityFolds;
        public MonoBehaviour[] Components;

        private QualityType _qualityType;

        private ApplicationData _applicationData
        {
            get { return ApplicationData.Instance; }
        }

        private void Start()
        {
            _applicationData.DataChanged += SetQualityActiveCamera;
            SwitchQualityEffectsCamera();
        }

        private void OnDestroy()
        {
            _applicationData.DataChanged -= SetQualityActiveCamera;
        }

        private void SetQualityActiveCamera()
        {
            if (_qualityType == _applicationData.Quality)
                return;

            SwitchQualityEffectsCamera();
        }

        /// <summary>
        /// Ustawienie jakości grafiki w ciągu gry.
        /// </summary>
        private void SwitchQualityEffectsCamera()
        {
            if (Components == null)
                return;

            _qualityType = _applicationData.Quality;
            // This is the position of the current name in the enum's declaration order, not its
            // numeric value. If the quality is the third declared name, index is 2.
            var index = Enum.GetNames(typeof(QualityType))
                .TakeWhile(name => Enum.GetName(typeof(QualityType), _applicationData.Quality) != name)
                .Count();

            for (int i = 0; i < Components.Length; i++)
            {
                if (Components[i] != null)
                    Components[i].enabled = QualityFolds[index].QualityFold[i];
            }
        }
    }
}
