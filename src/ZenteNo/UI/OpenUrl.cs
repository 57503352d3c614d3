/*
 * Opens the Url field through Application.OpenURL when GoToUrl runs.
 */
using UnityEngine;

namespace ZenteNo.UI
{
    public class OpenUrl : MonoBehaviour
    {
        public string Url;

        public void GoToUrl()
        {
            Application.OpenURL(Url);
        }
    }
}
