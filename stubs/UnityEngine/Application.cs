// Stand-in for Unity's Application, Screen and ScreenCapture on an Android phone with a 1080x1920 screen.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
    }

    public enum SystemLanguage
    {
        English = 10,
        Japanese = 22,
        Korean = 23,
    }

    /// <summary>The phone: platform Android; persistentDataPath is the folder the host chose in EngineHost.Reset.</summary>
    public static class Application
    {
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static string persistentDataPath { get; private set; }

        public static int targetFrameRate { get; set; } = -1;

        internal static void Reset(string dataPath)
        {
            Directory.CreateDirectory(dataPath);
            persistentDataPath = dataPath;
            targetFrameRate = -1;
        }

        /// <summary>Prints "[url] " and the URL.</summary>
        public static void OpenURL(string url)
        {
            // Unity hands the URL to the system to open. Here nothing is opened; the URL is only
            // printed.
            Console.WriteLine("[url] " + url);
        }
    }

    /// <summary>A portrait phone screen of 1080x1920 pixels.</summary>
    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;

        internal static void Reset()
        {
            width = 1080;
            height = 1920;
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // In Unity the switch takes effect only after the current frame ends. Here width and
            // height change at once, and fullscreen is ignored.
            Screen.width = width;
            Screen.height = height;
        }
    }

    /// <summary>Writes a blank (white) PNG of the screen's size; a relative path is under persistentDataPath.</summary>
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
            string path = Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename);
            // The file is written before the call returns. Unity writes it only after the frame
            // has rendered, so there the file is not there right after the call.
            File.WriteAllBytes(path, BlankPng(Screen.width, Screen.height));
        }

        private static byte[] BlankPng(int width, int height)
        {
            var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + width * 3];
                for (int i = 1; i < row.Length; i++)
                {
                    row[i] = 255;
                }
                for (int y = 0; y < height; y++)
                {
                    zlib.Write(row, 0, row.Length);
                }
            }
            var header = new byte[13];
            WriteBigEndian(header, 0, width);
            WriteBigEndian(header, 4, height);
            header[8] = 8;
            header[9] = 2;
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", pixels.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteBigEndian(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static void WriteChunk(Stream stream, string type, byte[] data)
        {
            var chunk = new byte[8 + data.Length];
            WriteBigEndian(chunk, 0, data.Length);
            for (int i = 0; i < 4; i++)
            {
                chunk[4 + i] = (byte)type[i];
            }
            Array.Copy(data, 0, chunk, 8, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < chunk.Length; i++)
            {
                crc ^= chunk[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            var end = new byte[4];
            WriteBigEndian(end, 0, (int)~crc);
            stream.Write(chunk, 0, chunk.Length);
            stream.Write(end, 0, 4);
        }
    }
}
