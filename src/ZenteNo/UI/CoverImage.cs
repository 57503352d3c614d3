using UnityEngine.UI;

namespace ZenteNo.UI
{
    /// <summary>
    /// The image at the head of the info window.
    /// </summary>
    public class CoverImage : Image
    {
    }
}
