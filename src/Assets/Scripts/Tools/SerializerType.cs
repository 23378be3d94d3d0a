/*
 * Selects between binary and JSON serialization formats.
 */
namespace Assets.Scripts.Tools
{
    public enum SerializerType
    {
        Binary,
        Json
    }
}
