using UnityEngine;
using UnityEngine.UI;

namespace ZenteNo.UI.Controllers
{
    /// <summary>
    /// Turns the compass image against the camera's yaw, so that its north stays put.
    /// </summary>
    [DisallowMultipleComponent]
    public class CompassController : MonoBehaviour
    {
        public Image CompassImage;
        public Camera PlayerCamera;

        private void Update()
        {
            if (CompassImage == null || PlayerCamera == null)
                return;

            CompassImage.rectTransform.eulerAngles = new Vector3(0, 0, PlayerCamera.transform.eulerAngles.y);
        }
    }
}
