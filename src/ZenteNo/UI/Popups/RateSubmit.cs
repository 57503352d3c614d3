/*
 * Collects two ratings through its setters and checks them. It shows translated alerts when a
 * rating is missing and when thanking the user.
 */
using UnityEngine;
using ZenteNo.Localization;

namespace ZenteNo.UI.Popups
{
    [DisallowMultipleComponent]
    public class RateSubmit : MonoBehaviour
    {
        public int SceneQuality;
        public int InterfaceUsability;
        public LanguageElement EmptyInfo;
        public LanguageElement ThanksInfo;

        public void SetSceneQuality(int sceneQuality)
        {
            SceneQuality = sceneQuality;
        }

        public void SetInterfaceUsability(int interfaceUsability)
        {
            InterfaceUsability = interfaceUsability;
        }

        /// <summary>
        /// Both ratings must be above zero, and the default of 0 counts as unset. For example,
        /// quality 4 with usability 0 shows EmptyInfo and returns false.
        /// </summary>
        public bool IsValid()
        {
            if (SceneQuality > 0 && InterfaceUsability > 0)
            {
                return true;
            }

            Alert.Show(TranslationManager.Instance.GetTranslation(EmptyInfo));
            return false;
        }

        public void ShowThanksInfo()
        {
            Alert.Show(TranslationManager.Instance.GetTranslation(ThanksInfo));
        }
    }
}
