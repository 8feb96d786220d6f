/*
 * Shared runtime helpers: environment detection and process launching, string and exception
 * formatting, and a small logger. LoggerX filters entries by severity and sends them to LogOutFunc
 * when one is set, otherwise to the console in a color chosen by level. logWriteSysMsgDatei
 * appends to a log file beside the executable, whose path stays null until EnvironmentX.Init has
 * run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace SOLRATIA.Tools
{
    public enum AccessStatus { Missing, Exists, ExistsWriteAccess }

    public static class EnvironmentX
    {
        public static bool ExtMode { get; set; }
        public static string ExeFile { get; private set; }
        /// <summary>
        /// Detected by whether the Mono runtime type can be loaded.
        /// </summary>
        public static bool IsMono => Type.GetType("Mono.Runtime") != null;
        public static Action<string> StatBarFunc { get; set; }

        public static void Init(bool extMode)
        {
            ExtMode = extMode;
            ExeFile = Assembly.GetEntryAssembly().Location;
        }

        /// <summary>
        /// With no StatBarFunc set, StatBar does nothing.
        /// </summary>
        public static void StatBar(string text) => StatBarFunc?.Invoke(text);

        public static string AboutInfo(Type type) => string.Join(Environment.NewLine,
            "Programm:  " + VersionInfo.ToStringX(type.Assembly.Location.ToVersionInfo()),
            "Runtime:   " + (IsMono ? "Mono " : ".NET ") + Environment.Version,
            "OS:        " + Environment.OSVersion);

        public static AccessStatus CheckDirAccess(DirectoryInfo dir)
        {
            if (dir == null || !dir.Exists) return AccessStatus.Missing;
            try
            {
                // Probes writability by creating and deleting an empty file with a unique name;
                // any failure, including on delete, reports Exists.
                var file = Path.Combine(dir.FullName, Guid.NewGuid() + ".tmp");
                File.WriteAllText(file, "");
                File.Delete(file);
                return AccessStatus.ExistsWriteAccess;
            }
            catch (Exception)
            {
                return AccessStatus.Exists;
            }
        }

        public static void Exec(string file)
        {
            // Under Mono the path is opened through xdg-open and the call blocks until that
            // process exits; otherwise the path goes straight to Process.Start.
            if (IsMono) Process.Start(new ProcessStartInfo("xdg-open", "\"" + file + "\"") { UseShellExecute = false }).WaitForExit();
            else Process.Start(file);
        }
    }

    public static class TaskX
    {
        /// <summary>
        /// Raises both the worker and the I/O thread minimums to the same value.
        /// </summary>
        public static void Init(int minThreads) => ThreadPool.SetMinThreads(minThreads, minThreads);
    }

    public static class Extensions
    {
        public static bool AnyX<T>(this IEnumerable<T> list) => list != null && list.Any();
        public static string FormatWith(this string format, params object[] args) => string.Format(format, args);
        public static bool StartsWithIC(this string s, string value) => s.StartsWith(value, StringComparison.OrdinalIgnoreCase);
        public static bool EndsWithIC(this string s, string value) => s.EndsWith(value, StringComparison.OrdinalIgnoreCase);
        public static FileVersionInfo ToVersionInfo(this string file) => FileVersionInfo.GetVersionInfo(file);
        /// <summary>
        /// Hours, minutes and seconds come from the time-of-day part, so 1 day 2:03:04 gives "1
        /// Tage 02:03:04".
        /// </summary>
        public static string ToStringX(this TimeSpan t) => "{0} Tage {1:hh\\:mm\\:ss}".FormatWith(t.Days, t);

        public static DirectoryInfo ToDirectoryInfoOrNull(this string path)
        {
            try
            {
                // Null or empty paths and paths the constructor rejects both give null.
                return string.IsNullOrEmpty(path) ? null : new DirectoryInfo(path);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string MessageX(this Exception ex, bool inner, bool type)
        {
            // Recurses down the inner chain, one message per line; with type true each level is
            // prefixed by its own exception type name.
            var s = (type ? ex.GetType().Name + ": " : "") + ex.Message;
            return inner && ex.InnerException != null ? s + Environment.NewLine + ex.InnerException.MessageX(true, type) : s;
        }
    }

    public static class VersionInfo
    {
        public static string ToStringX(FileVersionInfo ver) => ver.ProductName + " " + ver.FileVersion;
    }

    public class LogEntry
    {
        public DateTime Time { get; } = DateTime.Now;
        public TraceEventType Level { get; set; }
        public string Text { get; set; }

        public string ToStringX(bool time, bool level) => (time ? Time.ToString("yyyy-MM-dd HH:mm:ss ") : "") + (level ? Level + ": " : "") + Text;
    }

    public static class LoggerX
    {
        public static TraceEventType LogLevel { get; set; } = TraceEventType.Information;
        public static Func<LogEntry, bool> LogOutFunc { get; set; }

        public static void Write(string text) => Write(text, TraceEventType.Information);

        public static void Write(string text, TraceEventType level)
        {
            // Lower TraceEventType values are more severe, so the default Information level passes
            // Critical through Information and drops Verbose and the activity values.
            if (level > LogLevel) return;
            var entry = new LogEntry { Level = level, Text = text };
            // A set LogOutFunc replaces console output entirely, and its bool result is ignored.
            if (LogOutFunc == null) logWriteConsole(entry, false, false);
            else LogOutFunc(entry);
        }

        public static void logWriteConsole(LogEntry entry, bool time, bool level)
        {
            // Critical and Error print red, Warning yellow, everything else in the current color.
            var color = entry.Level <= TraceEventType.Error ? ConsoleColor.Red : entry.Level == TraceEventType.Warning ? ConsoleColor.Yellow : Console.ForegroundColor;
            ConsoleX.WriteLine(color, entry.ToStringX(time, level));
        }

        /// <summary>
        /// Appends to a file named like the executable but with a .log extension.
        /// </summary>
        public static void logWriteSysMsgDatei(LogEntry entry) =>
            File.AppendAllText(Path.ChangeExtension(EnvironmentX.ExeFile, ".log"), entry.ToStringX(true, true) + Environment.NewLine);
    }

    public static class ConsoleX
    {
        public static void WriteLine(ConsoleColor color, string text)
        {
            var old = Console.ForegroundColor;
            Console.ForegroundColor = color;
            Console.WriteLine(text);
            Console.ForegroundColor = old;
        }

        public static void WaitKey(TimeSpan max)
        {
            var end = DateTime.Now + max;
            // Returns at once when input is redirected; a zero max waits until a key arrives,
            // otherwise it polls every 50 ms until a key or the deadline.
            while (!Console.IsInputRedirected && (max == TimeSpan.Zero || DateTime.Now < end))
            {
                if (Console.KeyAvailable)
                {
                    Console.ReadKey(true);
                    return;
                }
                Thread.Sleep(50);
            }
        }
    }

    public static class PluginMgr
    {
        public static string PluginInfo => string.Join(Environment.NewLine, Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll")
            .Select(f => Path.GetFileName(f) + " " + f.ToVersionInfo().FileVersion));
    }
}
