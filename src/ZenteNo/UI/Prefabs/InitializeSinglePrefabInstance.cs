/*
 * Shows, hides or toggles one single-instance prefab. The prefab is fetched lazily under the name
 * SceneManager.GetDeviceOptionWindow returns for PrefabName, then cached. The static
 * OptionsMenuActive flag is shared by every instance and by DeleteOptions.
 */
using ZenteNo.Core;
using UnityEngine;

namespace ZenteNo.UI.Prefabs
{
    public class InitializeSinglePrefabInstance : MonoBehaviour
    {
        public string PrefabName;
        public static bool OptionsMenuActive;

        private bool _initialized;
        private GameObject _prefabGameObject;

        public void GetPrefab()
        {
            if (_prefabGameObject == null)
            {
                _prefabGameObject = SinglePrefabInstance.GetPrefab(SceneManager.GetDeviceOptionWindow(PrefabName));
            }
        }

        public void PrefabSetActive(bool value)
        {
            GetPrefab();

            if (_prefabGameObject != null)
            {
                _prefabGameObject.SetActive(value);
            }
        }

        /// <summary>
        /// The first call on a component keeps the prefab's current state, and later calls toggle
        /// it. For an inactive prefab, the flag becomes true, is flipped back to false, and the
        /// prefab stays hidden.
        /// </summary>
        public void PrefabSetActiveSwitch(bool value)
        {
            GetPrefab();

            if (_prefabGameObject == null)
            {
                return;
            }
            OptionsMenuActive = !_prefabGameObject.activeSelf;

            if (!_initialized)
            {
                _initialized = true;
                OptionsMenuActive = !OptionsMenuActive;
            }

            _prefabGameObject.SetActive(OptionsMenuActive);
        }
    }
}
