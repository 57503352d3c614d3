/*
 * Destroys its GameObject once ApplicationData reports IapSubmited. It checks once in Awake and
 * again on each DataChanged, until OnDestroy unsubscribes.
 */
using UnityEngine;
using ZenteNo.Core;

namespace ZenteNo.UI.Popups
{
    [DisallowMultipleComponent]
    public class StoryButtonDestroyer : MonoBehaviour
    {
        void Awake()
        {
            DestroyIfSubmited();
            ApplicationData.Instance.DataChanged += DestroyIfSubmited;
        }
        void DestroyIfSubmited()
        {
            if (ApplicationData.Instance.IapSubmited)
            {
                Destroy(gameObject);
            }
        }

        void OnDestroy()
        {
            ApplicationData.Instance.DataChanged -= DestroyIfSubmited;
        }
    }
}
