using System;
using System.IO;
using System.Linq;

namespace StoCombatLogHUD.Toolkit
{
    /// <summary>
    /// Helper methods for Star Trek Online functionality.
    /// </summary>
    public static class GameHelpers
    {
        /// <summary>
        /// Checks whether a <see cref="String"/> <paramref name="filePath"/> is a valid Star Trek Online combat log directory.
        /// </summary>
        /// <param name="filePath">The path to check.</param>
        /// <returns>A value indicating whether the path is valid.</returns>
        public static bool IsValidStarTrekOnlineLogDirectory(string filePath)
        {
            var combatLogPathEndings = new[]
            {
                "Live\\logs\\GameClient\\Combatlog.Log",
                "Playtest\\logs\\GameClient\\Combatlog.Log"
            };

            // GetDirectoryName gives null for a root path, which cannot hold the log layout.
            var dirPath = Path.GetDirectoryName(filePath);
            if (dirPath == null)
            {
                return false;
            }

            // The ending check is case-sensitive, so a path differing only in letter case is
            // rejected.
            if (combatLogPathEndings.Any(filePath.EndsWith) == false)
            {
                return false;
            }

            // Two levels up from the GameClient folder reaches the Live or Playtest folder, where
            // the client executable must exist.
            return File.Exists(dirPath + "\\..\\..\\GameClient.exe");
        }

        /// <summary>
        /// Clears the contents of a <see cref="String"/> <paramref name="filePath"/>, allowing a
        /// maximum of <paramref name="maxRetryCount"/> attempts to open the file for writing.
        /// </summary>
        /// <param name="filePath">The path of the file to clear.</param>
        /// <param name="maxRetryCount">The maximum number of times to attempt to open the file before giving up.</param>
        public static void ClearFileContents(string filePath, int maxRetryCount = 20)
        {
            // With maxRetryCount at zero or below, no attempt is made and the file is left as is.
            for (int i = 0; i < maxRetryCount; i++)
            {
                try
                {
                    // Sharing ReadWrite allows opening while the game still writes the log;
                    // failures, such as a lock, are retried.
                    using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        stream.SetLength(0);
                    }
                }
                catch (Exception)
                {
                    // Every failure is swallowed, so after the last retry the method returns
                    // without signalling that the file was not cleared.
                    continue;
                }

                // The loop stops after the first successful truncation.
                break;
            }
        }

        /// <summary>
        /// Converts a statistics value <paramref name="value"/> to a string.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <returns>The resulting string.</returns>
        public static string StatisticsValueToString(double value)
        {
            // The cast truncates toward zero, so any value between -1 and 1, exclusive, shows as
            // "-".
            if ((int)value == 0)
            {
                return "-";
            }

            if (value > 1000)
            {
                // 2500 becomes "2.5k"; exactly 1000 is not above the limit and shows as "1000.0".
                return (value/1000.0).ToString("0.0k");
            }

            return value.ToString("0.0");
        }
    }
}
