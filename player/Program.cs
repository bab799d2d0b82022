using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PandaInu.Player
{
    /// <summary>
    /// `dotnet run --project player -- [--save DIR] [--log]`: Unity on a phone. Registers the scenes and
    /// prefabs, starts the Boot scene and runs frames on the wall clock, reading one command a line from
    /// standard input between frames. End of input quits once the commands read are done.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string saveFolder = Path.Combine(Directory.GetCurrentDirectory(), "save");
            bool log = false;
            for (int index = 0; index < args.Length; index++)
            {
                if (args[index] == "--save" && index + 1 < args.Length)
                {
                    saveFolder = Path.GetFullPath(args[++index]);
                }
                else if (args[index] == "--log")
                {
                    log = true;
                }
            }
            Directory.CreateDirectory(saveFolder);
            EngineHost.Reset(saveFolder);
            if (log)
            {
                // The release build silences the game's log (GameStarter); --log shows every line anyway.
                Debug.Logged += (message, type) =>
                {
                    if (!Debug.unityLogger.logEnabled && type != LogType.Exception)
                    {
                        Console.WriteLine("[" + type.ToString().ToLowerInvariant() + "] " + message);
                    }
                };
            }
            Scenes.Register();
            SceneManager.LoadScene(Scenes.Boot);

            var commands = new ConcurrentQueue<string>();
            bool inputEnded = false;
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    commands.Enqueue(line);
                }
                inputEnded = true;
            });
            reader.IsBackground = true;
            reader.Start();

            var driver = new Driver(true);
            while (true)
            {
                if (commands.TryDequeue(out string command))
                {
                    if (!driver.Run(command))
                    {
                        break;
                    }
                    continue;
                }
                if (inputEnded && commands.IsEmpty)
                {
                    break;
                }
                driver.Step();
            }
            driver.Quit();
            return 0;
        }
    }
}
