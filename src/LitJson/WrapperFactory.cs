/*
 * Callback type that creates a new IJsonWrapper from no arguments.
 */
namespace LitJson
{
    public delegate IJsonWrapper WrapperFactory ();
}
