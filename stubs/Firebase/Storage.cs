// Stand-in for Firebase.Storage: objects are files under
// <Application.persistentDataPath>/firebase-storage/<path in the bucket>. Reading a missing object
// (or one larger than the allowed size) fails the task with a StorageException whose ErrorCode
// tells a missing object (ErrorObjectNotFound) from other failures. Nothing goes over
// the network. Written from the game's calls.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Storage
{
    public class StorageException : Exception
    {
        public const int ErrorUnknown = -13000;
        public const int ErrorObjectNotFound = -13010;

        public StorageException(int errorCode, string message) : base(message) { ErrorCode = errorCode; }

        public int ErrorCode { get; private set; }
    }

    public class StorageMetadata
    {
        internal StorageMetadata() { }
    }

    public class FirebaseStorage
    {
        static readonly FirebaseStorage defaultInstance = new FirebaseStorage();

        public static FirebaseStorage DefaultInstance { get { return defaultInstance; } }

        public static FirebaseStorage GetInstance(string url) { return defaultInstance; }

        /// <summary>A reference from "gs://bucket/some/path": the part after the bucket is the object's path.</summary>
        public StorageReference GetReferenceFromUrl(string url)
        {
            string path = url;
            int scheme = path.IndexOf("://", StringComparison.Ordinal);
            if (scheme >= 0)
            {
                path = path.Substring(scheme + 3);
                int slash = path.IndexOf('/');
                path = slash < 0 ? string.Empty : path.Substring(slash + 1);
            }
            return new StorageReference(path);
        }
    }

    public class StorageReference
    {
        readonly string path;

        internal StorageReference(string path)
        {
            this.path = string.Join("/", path.Split('/', '\\').Where(p => p.Length > 0 && p != "." && p != ".."));
        }

        string FilePath
        {
            get { return Path.Combine(new[] { Application.persistentDataPath, "firebase-storage" }.Concat(path.Split('/')).ToArray()); }
        }

        public Task<StorageMetadata> PutBytesAsync(byte[] bytes)
        {
            if (path.Length == 0) return Task.FromException<StorageMetadata>(new StorageException(StorageException.ErrorUnknown, "Cannot upload to the root of the bucket."));
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllBytes(FilePath, bytes);
            return Task.FromResult(new StorageMetadata());
        }

        public Task<byte[]> GetBytesAsync(long maxDownloadSizeBytes)
        {
            if (path.Length == 0 || !File.Exists(FilePath))
                return Task.FromException<byte[]>(new StorageException(StorageException.ErrorObjectNotFound, "Object does not exist at location: " + path));
            byte[] bytes = File.ReadAllBytes(FilePath);
            if (bytes.LongLength > maxDownloadSizeBytes)
                return Task.FromException<byte[]>(new StorageException(StorageException.ErrorUnknown, "The object is larger than the allowed download size."));
            return Task.FromResult(bytes);
        }
    }
}
