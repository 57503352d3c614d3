using UnityEngine;
using UnityEngine.UI;

namespace ZenteNo.UI.Options
{
    /// <summary>
    /// Rectangle scroll that stats from top on every reactivate
    /// </summary>
    public class RestartScrollRect: MonoBehaviour {

        /// <summary>
        /// Resetting on disable makes the list show its top on the next enable, because 1 is the
        /// top position.
        /// </summary>
        public void OnDisable()
        {
            GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
        }
    }

}
