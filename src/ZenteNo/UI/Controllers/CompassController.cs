using UnityEngine;
using UnityEngine.UI;

namespace ZenteNo.UI.Controllers
{
    /// <summary>
    /// Turns the compass image by the camera's heading (yaw + 90), so that its north stays put.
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

            CompassImage.rectTransform.eulerAngles = new Vector3(0, 0, PlayerCamera.transform.eulerAngles.y + 90);
        }
    }
}
