// Stand-in for Firebase Analytics (Firebase.Analytics): each event is recorded and printed as "[analytics] name k=v ...".
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    /// <summary>
    /// One named value sent with an event.
    /// </summary>
    public class Parameter
    {
        public Parameter(string parameterName, string parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        public string Name { get; }

        public string Value { get; }
    }

    /// <summary>
    /// An event as the stand-in received it.
    /// </summary>
    public class LoggedEvent
    {
        public LoggedEvent(string name, IReadOnlyList<Parameter> parameters)
        {
            Name = name;
            Parameters = parameters;
        }

        public string Name { get; }

        public IReadOnlyList<Parameter> Parameters { get; }

        /// <summary>
        /// Value of the named parameter, or null.
        /// </summary>
        public string this[string parameterName] =>
            Parameters.FirstOrDefault(parameter => parameter.Name == parameterName)?.Value;
    }

    /// <summary>
    /// Records every event in <see cref="LoggedEvents"/> (cleared when the engine resets) and prints it.
    /// </summary>
    public static class FirebaseAnalytics
    {
        public const string EventSelectContent = "select_content";
        private const string EventScreenView = "screen_view";
        public const string ParameterContentType = "content_type";
        public const string ParameterItemId = "item_id";
        private const string ParameterScreenName = "screen_name";
        private const string ParameterScreenClass = "screen_class";

        private static readonly List<LoggedEvent> loggedEvents = new List<LoggedEvent>();

        static FirebaseAnalytics()
        {
            EngineHost.Resetting += () => loggedEvents.Clear();
        }

        /// <summary>
        /// Events sent so far, oldest first (not a Firebase API: the host's record).
        /// </summary>
        public static IReadOnlyList<LoggedEvent> LoggedEvents => loggedEvents;

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            var loggedEvent = new LoggedEvent(name, parameters.ToArray());
            loggedEvents.Add(loggedEvent);
            Console.WriteLine("[analytics] " + name
                + string.Concat(parameters.Select(parameter => " " + parameter.Name + "=" + parameter.Value)));
        }

        /// <summary>
        /// Sent as a screen view event.
        /// </summary>
        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            LogEvent(EventScreenView,
                new Parameter(ParameterScreenName, screenName),
                new Parameter(ParameterScreenClass, screenClass));
        }
    }
}
