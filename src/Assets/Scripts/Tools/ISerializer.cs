/*
 * Serialize writes PlayerData or any T to a file path with a key; TryDeserialize returns whether
 * reading it back succeeded.
 */
namespace Assets.Scripts.Tools
{
    public interface ISerializer
    {
        void Serialize(string fullFilePath, string key, PlayerData data);

        void Serialize<T>(string fullFilePath, string key, T data);

        bool TryDeserialize(string fullFilePath, string key, out PlayerData result);

        bool TryDeserialize<T>(string fullFilePath, string key, out T result);
    }
}
