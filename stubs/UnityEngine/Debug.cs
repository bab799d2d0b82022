// Stand-in for Unity's UnityEngine.Debug: log lines printed to standard output; isDebugBuild false unless a host sets it.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Warning,
        Log,
        Exception,
    }

    /// <summary>Unity's logger; when logEnabled is false, Debug.Log* print nothing.</summary>
    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public static class Debug
    {
        private sealed class Logger : ILogger
        {
            public bool logEnabled { get; set; } = true;
        }

        private static readonly Logger logger = new Logger();

        public static ILogger unityLogger
        {
            get { return logger; }
        }

        /// <summary>False: the player is a release build. Only a host or a test changes it, with SetDebugBuild.</summary>
        public static bool isDebugBuild { get; private set; }

        /// <summary>Host and test side: makes the engine a development build (true) or a release build (false).</summary>
        public static void SetDebugBuild(bool value)
        {
            isDebugBuild = value;
        }

        /// <summary>Raised for every line logged, printed or not (hosts and tests may watch errors).</summary>
        public static event Action<string, LogType> Logged;

        internal static void Reset()
        {
            isDebugBuild = false;
            logger.logEnabled = true;
        }

        private static void Write(LogType type, string message)
        {
            Logged?.Invoke(message, type);
            if (!logger.logEnabled)
            {
                if (type == LogType.Exception)
                {
                    Console.Error.WriteLine("[exception] " + message);
                }
                return;
            }
            string prefix = type == LogType.Log ? "[log] " : type == LogType.Warning ? "[warning] " : type == LogType.Exception ? "[exception] " : "[error] ";
            Console.WriteLine(prefix + message);
        }

        public static void Log(object message)
        {
            Write(LogType.Log, message?.ToString() ?? "Null");
        }

        public static void LogFormat(string format, params object[] args)
        {
            Write(LogType.Log, string.Format(format, args));
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message?.ToString() ?? "Null");
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Write(LogType.Error, string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.ToString());
        }
    }
}
