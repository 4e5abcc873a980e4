/*
 * Appends formatted, optionally timestamped trace lines to per-day log files whose pathnames are
 * built from a base folder, an optional subpath, a filename prefix and a date stamp. Trace and
 * TraceWithPath do nothing unless TraceOn is set. They resolve the pathname through
 * LogfilePathname, which caches each built pathname per day in a static dictionary shared by all
 * instances. Every lookup and write runs under a lock on that dictionary, and any failure is
 * silently discarded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;

namespace SoltaVex.Logger
{
    public class GalleTix
    {
        /// <summary>
        /// Keyed by the current date stamp, then by the combined log path and prefix. It only ever
        /// holds today's entry, and every instance in the process shares it.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> DateLogfilePathnameDict = new Dictionary<string, Dictionary<string, string>>();

        #region --- Properties ---
        public PathConfiguration PathConfig { get; } = new PathConfiguration();
        public bool TraceOn { get; set; }
        public string DefaultLogPath { get; set; }
        /// <summary>
        /// Set to null or empty to write the message with no timestamp prefix.
        /// </summary>
        public string MessageTimestampFormat { get; set; } = "MM/dd/yyyy HH:mm:ss.fff";
        #endregion --- Properties ---

        /// <summary>
        /// These characters are added to the platform's invalid ones, so a prefix or subpath such
        /// as "order log.v2" becomes "order_log_v2" with the default replacement '_'.
        /// </summary>
        public GalleTix()
        {
            PathConfig.InvalidFilenameChars.Add(' ');
            PathConfig.InvalidFilenameChars.Add('.');
            PathConfig.InvalidFilenameChars.Add(':');
            PathConfig.InvalidFilenameChars.Add('*');
            PathConfig.InvalidFilenameChars.Add('?');
        }

        public void Trace(string filenamePrefix, string message, params object[] args)
        {
            TraceWithPath(DefaultLogPath, filenamePrefix, message, args);
        }

        public void TraceWithPath(string logPath, string filenamePrefix, string message, params object[] args)
        {
            if (TraceOn)
            {
                // Any exception is swallowed and the message is lost. This includes a blank
                // BaseLogPath, a bad format string or an unwritable file.
                try
                {
                    // The static lock serializes cache access and file appends across all
                    // instances, so lines from different threads are not interleaved.
                    lock (DateLogfilePathnameDict)
                    using (var sw = new StreamWriter(LogfilePathname(logPath, filenamePrefix, PathConfig), true))
                    {
                        // The message is a composite format string, so literal braces must be
                        // doubled when args are used.
                        var msg = string.Format(message, args);
                        if (!string.IsNullOrEmpty(MessageTimestampFormat))
                        {
                            msg = $"{DateTime.Now.ToString(MessageTimestampFormat)}|{msg}";
                        }
                        sw.WriteLine(msg);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Returns the cached pathname for today and this path/prefix key. Otherwise it builds one,
        /// creates its folder, and caches it.
        /// </summary>
        private static string LogfilePathname(string logPath, string filenamePrefix, PathConfiguration pathConfig)
        {
            var dateStamp = DateTime.Now.ToString(pathConfig.FilenameDateStampFormat);
            string logfilePathname = null;
            string dicIndex;
            if (!string.IsNullOrWhiteSpace(logPath)) {
                var sb = new StringBuilder(logPath);
                if (!logPath.EndsWith(Path.DirectorySeparatorChar.ToString())) {
                    sb.Append(Path.DirectorySeparatorChar);
                }
                sb.Append(filenamePrefix);
                dicIndex = sb.ToString();
            }
            else {
                dicIndex = filenamePrefix;
            }
            // Only the first pathname built for a key on a given day is reused, regardless of
            // which instance's PathConfig later asks.
            if (DateLogfilePathnameDict.ContainsKey(dateStamp))
            {
                DateLogfilePathnameDict[dateStamp].TryGetValue(dicIndex, out logfilePathname);
            }
            if (logfilePathname == null)
            {
                if (string.IsNullOrWhiteSpace(pathConfig.BaseLogPath))
                {
                    // Thrown only on a cache miss; TraceWithPath's catch swallows it.
                    throw new Exception("GalleTix: The base log path (PathConfig.BaseLogPath) required.");
                }
                var pathSb = new StringBuilder();
                if (pathConfig.UseAppPath)
                {
                    pathSb.Append(HttpRuntime.AppDomainAppPath);
                }
                pathSb.Append(pathConfig.BaseLogPath);
                if (!pathConfig.BaseLogPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    pathSb.Append(Path.DirectorySeparatorChar);
                }

                if (!string.IsNullOrWhiteSpace(logPath))
                {
                    pathSb.Append(logPath.ReplaceInvalidPathChars(pathConfig.ReplacementFilenameChar, pathConfig.InvalidFilenameChars));
                    if (!logPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    {
                        pathSb.Append(Path.DirectorySeparatorChar);
                    }
                }

                // The folder is created before the filename is appended, so only directories are
                // created here.
                Directory.CreateDirectory(pathSb.ToString());

                if (!string.IsNullOrWhiteSpace(filenamePrefix))
                {
                    pathSb.Append(filenamePrefix.ReplaceInvalidFilenameChars(pathConfig.ReplacementFilenameChar, pathConfig.InvalidFilenameChars));
                    if (!string.IsNullOrWhiteSpace(pathConfig.FilenamePrefixSeparator))
                    {
                        pathSb.Append(pathConfig.FilenamePrefixSeparator);
                    }
                }
                // Example with defaults: logPath "api" and prefix "order log" give "<app
                // root>Trace\api\order_log_" plus the yyyyMMdd stamp plus ".log".
                logfilePathname = pathSb.Append(dateStamp).Append(pathConfig.FilenameExtension).ToString();
                Dictionary<string, string> pathDic;
                DateLogfilePathnameDict.TryGetValue(dateStamp, out pathDic);
                // A new date stamp drops all earlier days' entries before the fresh day dictionary
                // is added.
                if (pathDic == null)
                {
                    DateLogfilePathnameDict.Clear();
                    pathDic = new Dictionary<string, string>();
                    DateLogfilePathnameDict.Add(dateStamp, pathDic);
                }
                pathDic.Add(dicIndex, logfilePathname);
            }
            return logfilePathname;
        }
    }
}
