/*
 * Keeps one object per name among objects that carry this component, using a static registry
 * filled in Awake and emptied in OnDestroy. A newly awoken object whose name is already registered
 * destroys itself. GetPrefab returns the registered object with the given name, or else
 * instantiates the Resources prefab of that name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZenteNo.UI.Prefabs
{
    /// <summary>
    /// Use this script on any prefab that you wish to make single instance.
    /// 
    /// usage ->
    /// place the prefab in a "Resources" folder
    /// call the GetPrefab method on this script to get a fresh prefab
    /// </summary>
    [DisallowMultipleComponent]
    public class SinglePrefabInstance : MonoBehaviour
    {
        private static readonly List<SinglePrefabInstance> SinglePrefabInstanceList = new List<SinglePrefabInstance>();

        public static GameObject GetPrefab(string prefabName)
        {
            if (string.IsNullOrEmpty(prefabName))
            {
                return null;
            }

            // FindPrefab compares each object's current name, so the rename below makes a new
            // instance findable under prefabName.
            var prefab = FindPrefab(prefabName);

            if (prefab != null)
            {
                return prefab.gameObject;
            }

            // Create the prefab
            GameObject newPrefab;
            // Resources.Load returns null for an unknown name, and Instantiate throws
            // ArgumentException on null, which is caught here. If the prefab lacks this component,
            // nothing registers it, and every call creates a new copy.
            try
            {
                newPrefab = (GameObject)Instantiate(Resources.Load(prefabName));
            }
            catch (System.ArgumentException)
            {
                Debug.Log("EXCEPTION: There is no prefab named \"" + prefabName + "\"");
                return null;
            }
            newPrefab.name = prefabName;

            return newPrefab;
        }

        private static bool HavePrefab(string prefabName)
        {
            return FindPrefab(prefabName) != null;
        }

        private static SinglePrefabInstance FindPrefab(string prefabName)
        {
            return SinglePrefabInstanceList.Find((p) =>
            {
                return p.name == prefabName;
            });
        }

        void Awake()
        {
            if (HavePrefab(gameObject.name))
            {
                Destroy(gameObject);
            }
            else
            {
                SinglePrefabInstanceList.Add(this);
            }
        }

        void OnDestroy()
        {
            SinglePrefabInstanceList.Remove(this);
        }

        public void DestroyThis()
        {
            Destroy(gameObject);
        }
    }
}
