using System.Threading.Tasks;

namespace StoCombatLogHUD.Toolkit.ExtensionMethods
{
    /// <summary>
    /// Extension methods for the <see cref="Task"/> class.
    /// </summary>
    public static class TaskExtensions
    {
        /// <summary>
        /// Checks whether a <see cref="Task"/> <paramref name="task"/> is currently running.
        /// </summary>
        /// <param name="task">The <see cref="Task"/> to check.</param>
        /// <returns>A value indicating whether the <see cref="Task"/> is currently running.</returns>
        public static bool IsRunning(this Task task)
        {
            // A null task counts as not running, so a field not yet assigned can be tested
            // directly.
            return task != null && !task.IsCompleted && !task.IsCanceled && !task.IsFaulted;
        }
    }
}
