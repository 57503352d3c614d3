/*
 * Loads a scene on pointer click, using the enum member's name: ApplicationScenes.Loading loads
 * the scene named Loading.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using ZenteNo.Core;

namespace ZenteNo.UI
{
    [AddComponentMenu("Event/Scene Change")]
    [DisallowMultipleComponent]
    public class SceneChange : MonoBehaviour, IPointerClickHandler
    {
        public ApplicationScenes SceneName;

        public void OnPointerClick(PointerEventData eventData)
        {
            Application.LoadLevel(SceneName.ToString());
        }
    }
}
