/*
 * Callback types that convert one input value into another, in generic and untyped forms.
 */
namespace LitJson
{
    public delegate TValue ImporterFunc<TJson, TValue> (TJson input);

    internal delegate object ImporterFunc (object input);
}
