/*
 * Loads SceneName when the object starts: after Delay seconds if Delay is positive, otherwise at
 * once.
 */
using System.Collections;
using UnityEngine;

namespace ZenteNo.UI
{
    [AddComponentMenu("Event/Scene Redirect")]
    [DisallowMultipleComponent]
    public class SceneRedirect : MonoBehaviour
    {
        public string SceneName;
        public float Delay;

        void Start()
        {
            if (Delay > 0)
            {
                // The coroutine is started by name, so this string must match the Redirect method.
                StartCoroutine("Redirect");
            }
            else
            {
                Application.LoadLevel(SceneName);
            }
        }

        IEnumerator Redirect()
        {
            yield return new WaitForSeconds(Delay);
            Application.LoadLevel(SceneName);
        }
    }
}
