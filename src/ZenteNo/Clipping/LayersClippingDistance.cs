using UnityEngine;

namespace ZenteNo.Clipping
{
    /// <summary>
    /// delete or use this script if you need to apply a clipping distance for an object in Unity
    /// </summary>
    [DisallowMultipleComponent]
    public class LayersClippingDistance : MonoBehaviour
    {
        public float[] ClippingDistances;

        void Start()
        {
            // Needs a Camera on this object, with one distance per layer (32 entries); a zero
            // keeps the far plane for that layer.
            this.GetComponent<Camera>().layerCullDistances = ClippingDistances;
        }
    }
}
