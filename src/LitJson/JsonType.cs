/*
 * Kinds of value a JSON node can hold: object, array or one scalar type.
 */
namespace LitJson
{
    public enum JsonType
    {
        None,

        Object,
        Array,
        String,
        Int,
        Long,
        Double,
        Boolean
    }
}
