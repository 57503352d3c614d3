/*
 * Turns whole GameObjects on or off for the current quality level, using one QualityStruct per
 * level with one flag per entry in ObjectElements. Start applies the setting once, and data
 * changes re-apply it only when the quality differs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenteNo.Core;
using UnityEngine;

namespace ZenteNo.Quality
{
    public class SceneQuality : MonoBehaviour
    {
        public List<GameObject> ObjectElements;
        public List<QualityStruct> QualityFolds;

        private QualityType _qualityType;

        private ApplicationData _applicationData
        {
            get { return ApplicationData.Instance; }
        }

        private void Start()
        {
            _applicationData.DataChanged += SetQualityActiveElements;
            // The start setup does not compare against _qualityType. Its default value may already
            // equal the current quality, which would skip the first setup.
            SetStartQualityActiveElements();
        }

        private void OnDestroy()
        {
            _applicationData.DataChanged -= SetQualityActiveElements;
        }

        /// <summary>
        /// Ustawienie jakości grafiki w ciągu gry.
        /// </summary>
        private void SetQualityActiveElements()
        {
            // This runs on every data change but returns early when the quality is unchanged.
            if (_qualityType == _applicationData.Quality || ObjectElements == null)
                return;

            _qualityType = _applicationData.Quality;
            // The index is the quality's position in declaration order. The second declared name
            // selects QualityFolds[1].
            var index = Enum.GetNames(typeof(QualityType))
                .TakeWhile(name => Enum.GetName(typeof(QualityType), _applicationData.Quality) != name)
                .Count();

            for (int i = 0; i < ObjectElements.Count; i++)
                ObjectElements[i].SetActive(QualityFolds[index].QualityFold[i]);
        }

        /// <summary>
        /// Ustawienie widoczności elementów na starcie.
        /// </summary>
        private void SetStartQualityActiveElements()
        {
            if (ObjectElements == null)
                return;

            _qualityType = _applicationData.Quality;
            var index = Enum.GetNames(typeof(QualityType))
                .TakeWhile(name => Enum.GetName(typeof(QualityType), _applicationData.Quality) != name)
                .Count();

            for (int i = 0; i < ObjectElements.Count; i++)
                ObjectElements[i].SetActive(QualityFolds[index].QualityFold[i]);
        }
    }
}
