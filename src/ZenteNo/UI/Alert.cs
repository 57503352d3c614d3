using UnityEngine;
using UnityEngine.UI;
using ZenteNo.UI.Prefabs;

namespace ZenteNo.UI
{
    /// <summary>
    /// Shows a message to the visitor in the single "Alert" prefab; SinglePrefabInstance.DestroyThis
    /// closes it.
    /// </summary>
    [DisallowMultipleComponent]
    public class Alert : MonoBehaviour
    {
        public Text Message;

        public static void Show(string message)
        {
            var alert = SinglePrefabInstance.GetPrefab("Alert");
            if (alert == null)
                return;

            alert.GetComponent<Alert>().Message.text = message;
        }
    }
}
