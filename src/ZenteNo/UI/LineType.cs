/*
 * Orientation of a line: horizontal or vertical.
 */
namespace ZenteNo.UI
{
    public enum LineType
    {
        Horizontal,
        Vertical
    }
}
