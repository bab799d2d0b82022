// Stand-in for UniLocalNotification (local notifications on the phone): keeps and prints what is scheduled; CancelAll clears it.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Schedules notices on the phone. Notices are always permitted; the schedule is kept in
/// <see cref="Scheduled"/> and cleared when the engine resets.
/// </summary>
public static class UniLocalNotification
{
    /// <summary>
    /// A notice as scheduled (not a UniLocalNotification API: the host's record).
    /// </summary>
    public class Notice
    {
        public Notice(int delaySeconds, string message, string title)
        {
            DelaySeconds = delaySeconds;
            Message = message;
            Title = title;
        }

        public int DelaySeconds { get; }

        public string Message { get; }

        public string Title { get; }
    }

    private static readonly List<Notice> scheduled = new List<Notice>();

    static UniLocalNotification()
    {
        EngineHost.Resetting += () => scheduled.Clear();
    }

    /// <summary>
    /// Notices scheduled and not cancelled, in order of registration.
    /// </summary>
    public static IReadOnlyList<Notice> Scheduled => scheduled;

    public static void Initialize()
    {
    }

    public static bool IsLocalNotificationPermitted()
    {
        return true;
    }

    public static void Register(int delayTime, string message, string title)
    {
        scheduled.Add(new Notice(delayTime, message, title));
        Console.WriteLine("[notification] in " + delayTime + "s: " + title + " / " + message);
    }

    public static void CancelAll()
    {
        if (scheduled.Count > 0)
        {
            Console.WriteLine("[notification] cancelled " + scheduled.Count);
        }
        scheduled.Clear();
    }
}
