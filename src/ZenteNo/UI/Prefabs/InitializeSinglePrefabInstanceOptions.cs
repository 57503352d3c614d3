/*
 * Uses the same lazy fetch and cache as InitializeSinglePrefabInstance, but has no shared flag.
 * PrefabSetActive sets the prefab's state, and PrefabSetActiveSwitch always toggles it.
 */
using ZenteNo.Core;
using UnityEngine;

namespace ZenteNo.UI.Prefabs
{
    public class InitializeSinglePrefabInstanceOptions : MonoBehaviour
    {
        public string PrefabName;
        private GameObject _prefabGameObject;

        /// <summary>
        /// Fetches only when nothing is cached. A destroyed prefab compares equal to null in Unity,
        /// so it is fetched again.
        /// </summary>
        public void GetPrefab()
        {
            if (_prefabGameObject == null)
            {
                _prefabGameObject = SinglePrefabInstance.GetPrefab(SceneManager.GetDeviceOptionWindow(PrefabName));
            }
        }

        public void PrefabSetActive(bool value)
        {
            Debug.Log("executed prefabSetActive)");
            GetPrefab();

            if (_prefabGameObject != null)
            {
                _prefabGameObject.SetActive(value);
            }
        }

        public void PrefabSetActiveSwitch(bool value)
        {
            GetPrefab();

            if (_prefabGameObject == null)
            {
                return;
            }
            _prefabGameObject.SetActive(!_prefabGameObject.activeSelf);
        }
    }
}
