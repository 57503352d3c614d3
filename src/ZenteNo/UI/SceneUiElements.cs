/*
 * Holds inspector references to the scene's UI: title text, movement and view joysticks, pointer
 * area, minimap images and compass image.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenteNo.UI
{
    [DisallowMultipleComponent]
    public class SceneUiElements : MonoBehaviour
    {
        public Text SceneTitle;
        public Joystick MovementJoystick;
        public Joystick ViewJoystick;
        public EventTrigger PointerArea;
        public Image MinimapImage;
        public Image MinimapPlayerIcon;
        public Image CompassImage;
    }
}
