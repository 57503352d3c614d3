/*
 * Kinds of token a JSON reader can report: structural markers, scalar values and null.
 */
namespace LitJson
{
    public enum JsonToken
    {
        None,

        ObjectStart,
        PropertyName,
        ObjectEnd,

        ArrayStart,
        ArrayEnd,

        Int,
        Long,
        Double,
        String,
        Boolean,

        Null
    }
}
