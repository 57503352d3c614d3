/*
 * Closes the options UI. ClearOptions sets the shared
 * InitializeSinglePrefabInstance.OptionsMenuActive flag to false and hides the menu and its
 * language, movement, quality and view panels.
 */
using UnityEngine;

namespace ZenteNo.UI.Prefabs
{
    public class DeleteOptions : MonoBehaviour
    {
        public GameObject Menu;
        public GameObject Language;
        public GameObject Movement;
        public GameObject Quality;
        public GameObject View;
        public GameObject ScrollRectArea;

        public void ClearOptions()
        {
            InitializeSinglePrefabInstance.OptionsMenuActive = false;
            Menu.SetActive(false);
            Language.SetActive(false);
            Movement.SetActive(false);
            Quality.SetActive(false);
            View.SetActive(false);
        }

    }
}
