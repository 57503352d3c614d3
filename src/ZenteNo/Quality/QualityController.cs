/*
 * Lazily created singleton that applies ApplicationData.Quality as the engine quality level
 * whenever data changes. It also steps the quality down or up from FPS readings that QualityFPS
 * reports.
 */
using ZenteNo.Core;
using UnityEngine;

namespace ZenteNo.Quality
{
    public class QualityController
    {
        private static QualityController _instance;
        private QualityController()
        {
            // The constructor subscribes and then applies the current level at once.
            _applicationData.DataChanged += QualityTypeChanged;
            QualityTypeChanged();
        }

        public static QualityController Instance
        {
            get
            {
                Initialize();

                return _instance;
            }
        }

        public static void Initialize()
        {
            if (_instance == null)
                _instance = new QualityController();
        }

        private ApplicationData _applicationData
        {
            get { return ApplicationData.Instance; }
        }

        private void QualityTypeChanged()
        {
            // The enum value is used directly as the QualitySettings level index.
            QualitySettings.SetQualityLevel((int)_applicationData.Quality);
        }

        /// <summary>
        /// Ustawienie jakości grafiki w ciągu gry.
        /// </summary>
        public void AutoQuality()
        {
            // Auto quality runs once: it starts at Normal, and reading QualityFPS.Instance creates
            // the FPS meter object.
            if (_applicationData.AutoQualitySetted)
                return;

            _applicationData.Quality = QualityType.Normal;
            var qualityFps = QualityFPS.Instance;
            _applicationData.AutoQualitySetted = true;
        }

        /// <summary>
        /// Below 10 FPS quality goes down and above 25 it goes up. Between those values the level
        /// is kept and the meter is destroyed. For example, 8 FPS at Good gives Normal.
        /// </summary>
        public void ChangeQuality(int FPS)
        {
            if (FPS < 10)
            {
                _applicationData.Quality = DecreaseQualityLevel();
            }
            else if (FPS > 25)
            {
                _applicationData.Quality = IncreaseQualityLevel();
            }
            else
            {
                DestroyAutoQuality();
            }
        }

        private QualityType DecreaseQualityLevel()
        {
            switch (_applicationData.Quality)
            {
                case QualityType.Fantastic:
                    return QualityType.Good;
                case QualityType.Good:
                    return QualityType.Normal;
                case QualityType.Normal:
                    return QualityType.Fastest;
                // At the bottom of the range, or for any other value, measuring stops and the
                // quality is unchanged.
                default:
                    {
                        DestroyAutoQuality();
                        return _applicationData.Quality;
                    }

            }
        }

        private QualityType IncreaseQualityLevel()
        {
            switch (_applicationData.Quality)
            {
                case QualityType.Fastest:
                    return QualityType.Normal;
                case QualityType.Normal:
                    return QualityType.Good;
                case QualityType.Good:
                    return QualityType.Fantastic;
                // At the top of the range, or for any other value, measuring stops and the quality
                // is unchanged.
                default:
                    {
                        DestroyAutoQuality();
                        return _applicationData.Quality;
                    }

            }
        }

        private void DestroyAutoQuality()
        {
            QualityFPS.Instance.Destroy();
        }
    }
}
