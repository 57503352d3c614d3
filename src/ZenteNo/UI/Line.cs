/*
 * Runs once in Start to give a UI line a fixed thickness of LineWeight after scaling. The
 * thickness axis is set to LineWeight divided by the lossy scale, so weight 1 at scale 0.5 gives a
 * size of 2.
 */
using UnityEngine;
using UnityEngine.UI;


namespace ZenteNo.UI
{
    [RequireComponent(typeof(Image))]
    [DisallowMultipleComponent]
    public class Line : MonoBehaviour
    {
        public LineType Type;
        public int LineWeight = 1;

        private void Start()
        {
            RectTransform rectTransform = (RectTransform)transform;

            Image imageComponent = GetComponent<Image>();
            Vector2 size = new Vector2(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y);

            float alpha = imageComponent.color.a;

            switch (Type)
            {
                case LineType.Horizontal:
                    size.y = LineWeight / rectTransform.lossyScale.y;
                    // Both cases multiply alpha by twice the vertical lossy scale: at 0.5 alpha is
                    // unchanged, at 0.25 it is halved. Other Type values leave size and alpha as
                    // they were.
                    alpha *= rectTransform.lossyScale.y * 2;
                    break;
                case LineType.Vertical:
                    size.x = LineWeight / rectTransform.lossyScale.x;
                    alpha *= rectTransform.lossyScale.y * 2;
                    break;
            }

            imageComponent.color = new Color(imageComponent.color.r, imageComponent.color.g, imageComponent.color.b, alpha);
            rectTransform.sizeDelta = size;
        }
    }
}
