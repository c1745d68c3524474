/*
 * Tails a combat log file on a background task and hands subscribers batches of parsed entries.
 * BeginParse stops any earlier run, opens the file and starts ParsingLoop, which enqueues each
 * parsed entry and sets a flag; a 50 ms timer drains the queue and raises CombatLogEntriesChanged.
 * Lines ending in a space are joined to the next line before parsing, both here and in
 * ExportCombatLog, which rereads the whole file. Faults in the background chain go to
 * ExceptionOccured.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using StoCombatLogHUD.Toolkit;
using StoCombatLogHUD.Toolkit.ExtensionMethods;
using System.Linq;

namespace StoCombatLogHUD.Parsing
{
    public class CombatLogParser : IDisposable
    {
        public class CombatLogEntriesChangedEventArgs : EventArgs
        {
            public IEnumerable<CombatLogEntry> NewEntries { get; set; }
        }

        public event EventHandler<CombatLogEntriesChangedEventArgs> CombatLogEntriesChanged;

        public event EventHandler<ThreadExceptionEventArgs> ExceptionOccured;

        public string LogFilePath { get; set; }

        private Task ParsingTask
        {
            get;
            set;
        }

        private CancellationTokenSource ParsingTaskCancellationToken
        {
            get;
            set;
        }

        /// <summary>
        /// The parsing task enqueues into this queue and the timer callback drains it; every access
        /// takes a lock on the queue itself.
        /// </summary>
        private readonly Queue<CombatLogEntry> combatLogEntries = new Queue<CombatLogEntry>();

        private readonly TimeSpan notificationTimerFrequency = new TimeSpan(days: 0, hours: 0, minutes: 0, seconds: 0, milliseconds: 50);

        /// <summary>
        /// Set after an enqueue and cleared by the timer callback before draining, so the event is
        /// raised only on ticks that follow new entries.
        /// </summary>
        private bool combatLogEntriesChangedFlag;

        public CombatLogParser(string logFilePath)
        {
            LogFilePath = logFilePath;

            // A missing file inside a valid game log directory is created empty so parsing can
            // wait for writes; the using closes the new handle at once. Any other missing path
            // throws FileNotFoundException.
            if (GameHelpers.IsValidStarTrekOnlineLogDirectory(LogFilePath) && !File.Exists(LogFilePath))
            {
                using (File.Create(LogFilePath)) { }
            }

            if (!File.Exists(LogFilePath))
            {
                throw new FileNotFoundException();
            }
        }

        public void BeginParse()
        {
            // The continuations run in order off the caller's thread: cancel, wait, reset and
            // open, then start the loop. If opening fails, reading task.Result faults that step
            // and the last OnlyOnFaulted continuation reports it.
            Task.Factory.StartNew(EndParse)
                .ContinueWith(task => WaitForPendingOperationsToComplete())
                .ContinueWith(task => PrepareParsingOperation())
                .ContinueWith(task =>
                {
                    // Now we are ready to begin parsing...
                    this.ParsingTask = Task.Factory.StartNew(() => ParsingLoop(task.Result))
                        .ContinueWith(parsingTask => ExceptionOccured.InvokeNullSafe(this, new ThreadExceptionEventArgs(parsingTask.Exception)), TaskContinuationOptions.OnlyOnFaulted);
                })
                .ContinueWith(task => ExceptionOccured.InvokeNullSafe(this, new ThreadExceptionEventArgs(task.Exception)), TaskContinuationOptions.OnlyOnFaulted);
        }

        public void EndParse()
        {
            if (ParsingTask.IsRunning() && !ParsingTaskCancellationToken.IsCancellationRequested)
            {
                ParsingTaskCancellationToken.Cancel();
            }
        }

        public void ExportCombatLog(string destinationFile, DateTime startTimeStamp)
        {
            // OpenOrCreate followed by SetLength(0) replaces earlier content; the log is shared
            // ReadWrite so the game can keep writing while it is reread.
            using (var destinationFileStream = new FileStream(destinationFile, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read))
            using (var combatLogWriter = new StreamWriter(destinationFileStream))
            using (var combatLogStream = new FileStream(LogFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var combatLogReader = new StreamReader(combatLogStream))
            {
                destinationFileStream.SetLength(0); // Clear the file...

                var cachedLine = string.Empty;
                while (!combatLogReader.EndOfStream)
                {
                    var nextLine = combatLogReader.ReadLine();

                    nextLine = PerformWorkArounds(nextLine, ref cachedLine); // Needed due to a power customization buggy parsing bug.

                    if (string.IsNullOrEmpty(nextLine))
                    {
                        continue;
                    }

                    var entry = ParseEntry(nextLine);

                    if (entry != null && entry.Timestamp >= startTimeStamp)
                    {
                        combatLogWriter.Write(entry + "\n");
                    }
                }
            }
        }

        private void ParsingLoop(Stream logFileStream)
        {
            // A dueTime of zero starts ticks at once; disposing the reader also closes the stream
            // from PrepareParsingOperation.
            using (var notificationTimer = new Timer(NotificationTimerRoutine, state: null, dueTime: default(TimeSpan), period: notificationTimerFrequency))
            using (var logFileStreamReader = new StreamReader(logFileStream))
            {
                var cachedLine = string.Empty;

                // ReadLine returns null at the current end of file, so the sleep polls for
                // appended lines until the token is cancelled.
                while (!ParsingTaskCancellationToken.IsCancellationRequested)
                {
                    var nextLine = logFileStreamReader.ReadLine();
                    nextLine = PerformWorkArounds(nextLine, ref cachedLine);

                    if (string.IsNullOrEmpty(nextLine))
                    {
                        Thread.Sleep(50);
                        continue;
                    }

                    var entry = ParseEntry(nextLine);
                    if (entry != null)
                    {
                        lock (combatLogEntries)
                        {
                            combatLogEntries.Enqueue(entry);
                        }

                        combatLogEntriesChangedFlag = true;
                    }
                }
            }
        }

        /// <summary>
        /// "A, B " is stored and yields null, then "C" returns "A, B C" and clears the cache. Empty
        /// or null input returns null and keeps any cached text.
        /// </summary>
        private static string PerformWorkArounds(string nextLine, ref string lineCache)
        {
            if (string.IsNullOrEmpty(nextLine))
            {
                return null;
            }

            if (nextLine.EndsWith(" "))
            {
                lineCache += nextLine;
                return null;
            }

            nextLine = lineCache + nextLine;
            lineCache = null;

            return nextLine;
        }

        /// <summary>
        /// Holds the lock for the whole enumeration; the caller's ToArray runs it to the end,
        /// releasing the lock and leaving the queue empty.
        /// </summary>
        private IEnumerable<CombatLogEntry> GetNewCombatLogEntries()
        {
            lock (combatLogEntries)
            {
                while (combatLogEntries.Count > 0)
                {
                    yield return this.combatLogEntries.Dequeue();
                }
            }
        }

        private void NotificationTimerRoutine(object state)
        {
            if (!combatLogEntriesChangedFlag)
            {
                return;
            }

            combatLogEntriesChangedFlag = false;
            CombatLogEntriesChanged.InvokeNullSafe(this, new CombatLogEntriesChangedEventArgs { NewEntries = GetNewCombatLogEntries().ToArray() });
        }

        /// <summary>
        /// Any exception from FromString is swallowed, the line is appended to Error.log in the
        /// working directory, and null is returned.
        /// </summary>
        private static CombatLogEntry ParseEntry(string line)
        {
            try
            {
                return CombatLogEntry.FromString(line);
            }
            catch
            {
                File.AppendAllText("Error.log", $"Parsing error ecountered while trying to parse: \"{line}\"{Environment.NewLine}");
            }

            return null;
        }

        private void WaitForPendingOperationsToComplete()
        {
            if (!this.ParsingTask.IsRunning())
            {
                return;
            }

            try
            {
                this.ParsingTask.Wait();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Must run before the loop starts: it drops entries left from a previous run and replaces
        /// the token, which stays cancelled once cancelled.
        /// </summary>
        private FileStream PrepareParsingOperation()
        {
            lock (this.combatLogEntries)
            {
                this.combatLogEntries.Clear();
            }

            this.ParsingTaskCancellationToken = new CancellationTokenSource();

            return new FileStream(LogFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

        #region IDisposable Support

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            this.EndParse();
            this.WaitForPendingOperationsToComplete();

            this.IsDisposed = true;
        }

        #endregion
    }
}
