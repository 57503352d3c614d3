/*
 * Single FPS meter object that samples the frame rate about every 10 seconds and passes the result
 * to QualityController, which may change quality or destroy this meter.
 */
using UnityEngine;

namespace ZenteNo.Quality
{
    public class QualityFPS : MonoBehaviour
    {
        public float waitTime = 10f;
        public int Frames = 1;
        public int FPS;

        private static QualityFPS _qualityFPS;

        public static QualityFPS Instance
        {
            get
            {
                if (_qualityFPS != null)
                    return _qualityFPS;

                // AddComponent runs Awake right away on the new active object, and Awake assigns
                // _qualityFPS, so the value returned is the new instance.
                var gameObj = new GameObject("QualityFPS");
                gameObj.AddComponent<QualityFPS>();
                return _qualityFPS;
            }
        }

        private void Awake()
        {
            if (_qualityFPS == null)
            {
                _qualityFPS = this;
                Initialize();
            }
            else if (_qualityFPS != this)
                Destroy();
        }

        private void Initialize()
        {
        }

        public void Destroy()
        {
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            if (_qualityFPS == this)
                _qualityFPS = null;
        }

        private void Update()
        {
            //Wylicznie FPS co 10 sekund.
            waitTime -= Time.deltaTime;

            // Frames are counted only in the last 6 seconds of each 10-second window. With 180
            // frames counted, FPS = 180/6 = 30. The division is integer division.
            if (waitTime <= 6)
                Frames++;

            if (waitTime > 0)
                return;

            FPS = Frames/6;
            Frames = 0;
            waitTime = 10;

            QualityController.Instance.ChangeQuality(FPS);
        }
    }
}
