// Stand-in for the Kakera Unimgpicker photo picker (Kakera): Show waits until the host answers with a file.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Kakera
{
    /// <summary>
    /// Opens the phone's image picker. The host plays the user: <see cref="Answer"/> picks a file.
    /// </summary>
    public class Unimgpicker : MonoBehaviour
    {
        public delegate void ImageDelegate(string path);

        public delegate void ErrorDelegate(string message);

        private static readonly List<Unimgpicker> waitingPickers = new List<Unimgpicker>();

        static Unimgpicker()
        {
            EngineHost.Resetting += () => waitingPickers.Clear();
        }

        public event ImageDelegate Completed;

        public event ErrorDelegate Failed;

        /// <summary>
        /// Opens the picker; the answer comes later through <see cref="Completed"/> or
        /// <see cref="Failed"/>.
        /// </summary>
        public void Show(string title, string outputFileName, int maxSize)
        {
            Console.WriteLine("[picker] " + title + ": waiting for an image");
            if (!waitingPickers.Contains(this))
            {
                waitingPickers.Add(this);
            }
        }

        /// <summary>
        /// Host only (not a Kakera API): the user picks <paramref name="path"/>. Each open picker
        /// raises Completed(path) if the file exists, Failed otherwise. False if no picker was open.
        /// </summary>
        public static bool Answer(string path)
        {
            return Close(picker =>
            {
                if (File.Exists(path))
                {
                    Console.WriteLine("[picker] picked " + path);
                    picker.Completed?.Invoke(path);
                }
                else
                {
                    Console.WriteLine("[picker] no such file: " + path);
                    picker.Failed?.Invoke("File not found: " + path);
                }
            });
        }

        private static bool Close(Action<Unimgpicker> answer)
        {
            var pickers = waitingPickers.ToArray();
            waitingPickers.Clear();
            bool answered = false;
            foreach (var picker in pickers)
            {
                if (picker != null)
                {
                    answered = true;
                    answer(picker);
                }
            }
            return answered;
        }
    }
}
