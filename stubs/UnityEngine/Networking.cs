// Stand-in for Unity's UnityEngine.Networking texture requests: file:// URIs are read from disk, other schemes fail (no network).
using System;
using System.IO;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class DownloadHandler : IDisposable
    {
        public void Dispose()
        {
        }
    }

    /// <summary>Makes a texture from the downloaded image: its size read from the PNG or JPEG header (8x8 if unreadable).</summary>
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; internal set; }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            if (www.isNetworkError || www.isHttpError)
            {
                throw new InvalidOperationException("Cannot get the texture of a failed request: " + www.error);
            }
            return ((DownloadHandlerTexture)www.downloadHandler).texture;
        }

        internal static Texture2D Decode(byte[] data, string name)
        {
            int width = 8;
            int height = 8;
            if (data.Length >= 24 && data[0] == 137 && data[1] == 80 && data[2] == 78 && data[3] == 71)
            {
                width = ReadBigEndian(data, 16, 4);
                height = ReadBigEndian(data, 20, 4);
            }
            else if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int offset = 2; offset + 9 < data.Length && data[offset] == 0xFF;)
                {
                    byte marker = data[offset + 1];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        height = ReadBigEndian(data, offset + 5, 2);
                        width = ReadBigEndian(data, offset + 7, 2);
                        break;
                    }
                    offset += 2 + ReadBigEndian(data, offset + 2, 2);
                }
            }
            // Only the width and height come from the header; the image data is never decoded into
            // pixels, unlike Unity's texture download.
            return new Texture2D(width, height) { name = name };
        }

        private static int ReadBigEndian(byte[] data, int offset, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
            {
                value = (value << 8) | data[offset + i];
            }
            return value;
        }
    }

    /// <summary>A web request; only file:// reaches anything here.</summary>
    public class UnityWebRequest : IDisposable
    {
        public string url { get; private set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }

        public UnityWebRequest(string url)
        {
            this.url = url;
        }

        /// <summary>Reads a file:// URI at once (the operation is done when returned); other URIs fail as without network.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation();
            Uri uri;
            // Only an existing local file succeeds, and it is read in full at once; any other URI,
            // and a missing file, is reported as a network error, where Unity would make the real
            // request.
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile && File.Exists(uri.LocalPath))
            {
                if (downloadHandler is DownloadHandlerTexture textureHandler)
                {
                    textureHandler.texture = DownloadHandlerTexture.Decode(File.ReadAllBytes(uri.LocalPath), Path.GetFileNameWithoutExtension(uri.LocalPath));
                }
            }
            else
            {
                isNetworkError = true;
                error = "Cannot connect to destination host";
            }
            isDone = true;
            // The operation is complete before it is returned, whereas Unity finishes a request in
            // later frames.
            operation.Complete();
            return operation;
        }

        public void Dispose()
        {
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture() };
        }
    }
}
