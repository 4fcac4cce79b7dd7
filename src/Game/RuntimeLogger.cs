/*
 * Copies Unity log messages into a file in a folder given by the caller. StartLogging rotates the
 * files and starts a background writer thread. It also hooks a threaded log handler that appends
 * formatted lines to a shared buffer, which the thread flushes to the file every 100 ms. _logLock
 * guards the buffer, the writer and the thread field. GetLogFiles closes the writer so it can read
 * the current file, then reopens it in append mode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public static class RuntimeLogger
    {
        /// <summary>
        /// Current reads md_runtime.log and Previous reads md_runtime_prev.log. All reads both,
        /// plus every archived log found in persistentDataPath.
        /// </summary>
        public enum LogFileOption
        {
            Current,
            Previous,
            All
        }

        private const string LOG_NAME_PREFIX = "md_runtime";
        private const string LOG_NAME_EXT = "log";

        /// <summary>
        /// A property, so each read builds a new name from the current UTC time: the prefix, an
        /// underscore, then yyMMdd_HHmmss.
        /// </summary>
        private static string LOG_TIMESTAMP_FILENAME => string.Format("{0}_{1:yyMMdd_HHmmss}.log", LOG_NAME_PREFIX, DateTime.UtcNow);
        private static string LOG_FILENAME = string.Format("{0}.{1}", LOG_NAME_PREFIX, LOG_NAME_EXT);
        private static string LOG_PREVIOUS_FILENAME = string.Format("{0}_prev.{1}", LOG_NAME_PREFIX, LOG_NAME_EXT);

        /// <summary>
        /// PATH_TO_LOGS is empty until StartLogging runs, and Path.Combine with an empty folder
        /// returns just the file name.
        /// </summary>
        private static string GetPathToLog() { return Path.Combine(PATH_TO_LOGS, LOG_FILENAME); }
        private static string GetPathToPreviousLog() { return Path.Combine(PATH_TO_LOGS, LOG_PREVIOUS_FILENAME); }

        private static string PATH_TO_LOGS = string.Empty;
        private static StreamWriter _logWriter = null;
        private static Thread _logThread = null;
        private static readonly object _logLock = new object();
        /// <summary>
        /// Starts with room for 65536 characters and grows as needed. The writer thread empties it
        /// after each write.
        /// </summary>
        private static readonly StringBuilder _logBuilder = new StringBuilder(65536);

        /// <summary>
        /// Returns the text of a log rather than its path, or null when no file was read.
        /// </summary>
        public static string GetLogFile(LogFileOption option)
        {
            var logFiles = GetLogFiles(option);
            if (logFiles.Count > 0)
            {
                return logFiles.First().Value;
            }
            return null;
        }

        public static Dictionary<string, string> GetLogFiles(LogFileOption option)
        {
            // The whole read runs under the lock, so the writer thread and AppendToLog wait while
            // the writer is closed and then reopened.
            lock (_logLock)
            {
                var logs = new Dictionary<string, string>();
                if (option == LogFileOption.Current || option == LogFileOption.All)
                {
                    try
                    {
                        // Close for future writes so we can fully read it.
                        if (_logWriter != null)
                        {
                            _logWriter.Close();
                            _logWriter.Dispose();
                            _logWriter = null;
                        }

                        var path = GetPathToLog();
                        if (File.Exists(path))
                        {
                            logs[LOG_FILENAME] = File.ReadAllText(path);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Failed to retrieve log file " + LOG_FILENAME + ": " + e.Message);
                    }
                    finally
                    {
                        // Reinstate for future writes if that's still valid.
                        if (_logWriter == null && _logThread != null)
                        {
                            _logWriter = new StreamWriter(GetPathToLog(), true);
                        }
                    }
                }

                if (option == LogFileOption.Previous || option == LogFileOption.All)
                {
                    try
                    {
                        var path = GetPathToPreviousLog();
                        if (File.Exists(path))
                        {
                            logs[LOG_PREVIOUS_FILENAME] = File.ReadAllText(path);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Failed to retrieve previous log file " + LOG_PREVIOUS_FILENAME + ": " + e.Message);
                    }
                }

                if (option == LogFileOption.All)
                {
                    try
                    {
                        // Archives are matched by prefix and extension, skipping the two fixed
                        // names, and are keyed by file name.
                        foreach (var path in Directory.GetFiles(Application.persistentDataPath))
                        {
                            var filename = Path.GetFileName(path);
                            if (!filename.StartsWith(LOG_NAME_PREFIX) ||
                                !filename.EndsWith(LOG_NAME_EXT) ||
                                filename == LOG_FILENAME ||
                                filename == LOG_PREVIOUS_FILENAME)
                            {
                                continue;
                            }
                            logs[filename] = File.ReadAllText(path);
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Failed to retrieve all log files: " + e.Message);
                    }
                }
                return logs;
            }
        }

        /// <summary>
        /// Deletes every prefixed log in persistentDataPath except the current one, including
        /// md_runtime_prev.log. It does not take _logLock, and the first failure stops the loop and
        /// leaves the remaining files.
        /// </summary>
        public static void DeleteOldLogs()
        {
            try
            {
                foreach (var path in Directory.GetFiles(Application.persistentDataPath))
                {
                    var filename = Path.GetFileName(path);
                    if (!filename.StartsWith(LOG_NAME_PREFIX) || !filename.EndsWith(LOG_NAME_EXT) || filename == LOG_FILENAME)
                    {
                        continue;
                    }
                    File.Delete(path);
                }
                Debug.LogWarning("Deleted old log files!");
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to delete old log files: " + e.Message);
            }
        }

        public static void StartLogging(string pathToLogs)
        {
            // The folder is replaced on every call, even when the logger is already running and
            // rotation is skipped. Later paths then point into the new folder.
            PATH_TO_LOGS = pathToLogs;
            InitializeLogger();
        }

        private static void InitializeLogger()
        {
            lock (_logLock)
            {
                // Runs once for each live writer thread. After the thread dies from an exception
                // _logThread is null, so a later call rotates the files again.
                if (_logThread != null)
                {
                    return;
                }
                try
                {
                    // The previous log is moved out first so the current log can take its name,
                    // because File.Move fails when the destination already exists.
                    if (File.Exists(GetPathToPreviousLog()))
                    {
                        File.Move(GetPathToPreviousLog(), Path.Combine(Application.persistentDataPath, LOG_TIMESTAMP_FILENAME));
                    }
                    if (File.Exists(GetPathToLog()))
                    {
                        File.Move(GetPathToLog(), GetPathToPreviousLog());
                    }

                    _logThread = new Thread(WriteLogToFile);
                    _logThread.IsBackground = true;
                    _logThread.Start();
                    // The handler is hooked after the thread starts. The version header logged
                    // next goes through it and becomes the first line of the new file.
                    Application.logMessageReceivedThreaded += AppendToLog;
                    Debug.Log(string.Format("[MD v{0} - {1:yy/MM/dd}]", Application.version, DateTime.UtcNow));
                }
                catch (Exception e)
                {
                    // Clearing the thread field lets a later StartLogging call try again.
                    _logThread = null;
                    throw new Exception("Failed to initialize the runtime logger: " + e.Message);
                }
            }
        }

        private static void WriteLogToFile()
        {
            try
            {
                // This constructor overwrites the file rather than appending, which is why the old
                // file was moved aside first. The loop has no exit, so the thread ends only
                // through an exception.
                _logWriter = new StreamWriter(GetPathToLog());
                while (true)
                {
                    lock (_logLock)
                    {
                        if (_logBuilder.Length > 0)
                        {
                            _logWriter.Write(_logBuilder.ToString());
                            _logWriter.Flush();
                            // The buffer is cleared only after a successful write and flush, so
                            // text that fails to write stays in the buffer.
                            _logBuilder.Length = 0;
                        }
                    }
                    Thread.Sleep(100);
                }
            }
            catch (Exception e)
            {
                if (_logWriter != null)
                {
                    _logWriter.Close();
                    _logWriter.Dispose();
                }
                _logWriter = null;
                _logThread = null;

                // _logThread is already null here, so AppendToLog drops this message and it never
                // reaches the file.
                Debug.LogError("Runtime logger thread exception: " + e.Message);
            }
        }

        /// <summary>
        /// Unity may call this from any thread. Messages are dropped while no writer thread exists
        /// or when they are empty. Times are UTC with four fractional digits.
        /// </summary>
        private static void AppendToLog(string message, string stackTrace, LogType type)
        {
            lock (_logLock)
            {
                if (_logThread != null && !string.IsNullOrEmpty(message))
                {
                    switch (type)
                    {
                        // Assert, error and exception entries also get the stack trace on the line
                        // after the message.
                        case LogType.Assert:
                        case LogType.Error:
                        case LogType.Exception:
                            _logBuilder.Append(string.Format("[{0:HH:mm:ss.ffff}] [{1}] {2}\n{3}\n", DateTime.UtcNow, type, message, stackTrace));
                            break;

                        case LogType.Log:
                        case LogType.Warning:
                        default:
                            _logBuilder.Append(string.Format("[{0:HH:mm:ss.ffff}] [{1}] {2}\n", DateTime.UtcNow, type, message));
                            break;
                    }
                }
            }
        }
    }
}
