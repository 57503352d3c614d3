using UnityEngine;
using UnityEngine.UI;
using ZenteNo.Core;

namespace ZenteNo.UI.Controllers
{
    /// <summary>
    /// Keeps the map under the player: the map moves against the player's x and z, and the player
    /// icon turns with the camera's yaw.
    /// </summary>
    [DisallowMultipleComponent]
    public class MinimapController : MonoBehaviour
    {
        public Image MinimapImage;
        public Image MinimapPlayerIcon;
        public GameObject Player;
        public Camera PlayerCamera;

        private void Update()
        {
            if (MinimapImage == null || Player == null)
                return;

            var scale = SceneManager.GetMinimapFormatScale();
            var position = Player.transform.position;
            MinimapImage.rectTransform.anchoredPosition = new Vector2(-position.x * scale, -position.z * scale);

            if (MinimapPlayerIcon == null || PlayerCamera == null)
                return;

            MinimapPlayerIcon.rectTransform.eulerAngles = new Vector3(0, 0, -PlayerCamera.transform.eulerAngles.y);
        }
    }
}
