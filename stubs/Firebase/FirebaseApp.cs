// Stand-in for Firebase's FirebaseApp (Firebase): dependencies are always reported available.
using System.Threading.Tasks;

namespace Firebase
{
    /// <summary>
    /// How much the Firebase library logs.
    /// </summary>
    public enum LogLevel
    {
        Info,
        Error,
    }

    /// <summary>
    /// Result of the dependency check.
    /// </summary>
    public enum DependencyStatus
    {
        Available,
    }

    /// <summary>
    /// The Firebase application; the stand-in has nothing to install, so the check answers at once.
    /// </summary>
    public sealed class FirebaseApp
    {
        /// <summary>
        /// Log level of the library; kept, not used.
        /// </summary>
        public static LogLevel LogLevel { get; set; } = LogLevel.Info;

        /// <summary>
        /// Completed task answering <see cref="DependencyStatus.Available"/>.
        /// </summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}
