/*
 * Counts _time down every frame. Once it reaches zero, it activates Characters and deactivates its
 * own object, which stops the countdown.
 */
using UnityEngine;

namespace ZenteNo.AI
{
    public class AIStartController : MonoBehaviour
    {
        public GameObject Characters;
        public float _time = 0.5f;

        private void Start()
        {

        }

        private void Update()
        {
            _time -= Time.deltaTime;
            if (_time <= 0)
            {
                Characters.SetActive(true);
                gameObject.SetActive(false);
            }
        }
    }
}
