/*
 * Runs copy jobs listed in Backup.ini, which is read once into a shared static IniFile. Each
 * section other than Global yields a BackupPara with resolved paths, then a BackupJob that
 * downloads from a URL, uploads to one, or copies a file or directory tree, logging the outcome.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using SOLRATIA.Tools;
using SOLRATIA.Tools.Data;

namespace RS.Tools.Backup
{
    public class BackupGlobalDef
    {
        public TimeSpan Delay { get; set; }
    }

    public class BackupMgr
    {
        public static IniFile DefIni { get; set; } = new IniFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Backup.ini"));
        public static string InfoDir => Dir(DefIni.Get("Global", "InfoDir"));
        static string backupDir, days;
        public static string BackupDir { get => backupDir ?? Dir(DefIni.Get("Global", "BackupDir")); set => backupDir = value; }
        public static string Days { get => days ?? DefIni.Get("Global", "Days", "7"); set => days = value; }
        public static string ToolsDir => Dir(DefIni.Get("Global", "ToolsDir"));
        /// <summary>
        /// Days is parsed with the invariant culture when the instance is built, so "1.5" gives 36
        /// hours and a non-numeric value throws here.
        /// </summary>
        public BackupGlobalDef GlobalDef { get; } = new BackupGlobalDef { Delay = TimeSpan.FromDays(double.Parse(Days, CultureInfo.InvariantCulture)) };

        /// <summary>
        /// An empty entry becomes null, a path containing "://" is kept as a URL, and a relative
        /// path is resolved against the program directory.
        /// </summary>
        static string Dir(string path) => path == "" ? null : path.Contains("://") ? path : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);

        public void Exec()
        {
            foreach (var name in DefIni.Sections.Keys.Where(s => !s.Equals("Global", StringComparison.OrdinalIgnoreCase)))
            {
                var para = new BackupPara { Src = Dir(DefIni.Get(name, "Src")), Dest = Dir(DefIni.Get(name, "Dest")) ?? BackupDir };
                // Passing false makes a failing job log its error so later sections still run.
                para.CreateJob(DefIni.Get(name, "Setting")).Exec(false);
            }
        }

        /// <summary>
        /// The first path is the source and an optional second one the destination; an empty array
        /// throws.
        /// </summary>
        public static BackupPara CreateParaFromFiles(string[] files) => new BackupPara { Src = files[0], Dest = files.Length > 1 ? files[1] : BackupDir };
    }

    public class BackupPara
    {
        public string Src { get; set; }
        public string Dest { get; set; }

        public BackupJob CreateJob(string settingName) => new BackupJob { Src = Src, Dest = Dest, Setting = settingName };
    }

    public class BackupJob : BackupPara
    {
        public string Setting { get; set; }

        public void Exec(bool throwError)
        {
            try
            {
                bool isUrl = Src.Contains("://"), isDir = Directory.Exists(Src);
                if (!isUrl && !isDir && !File.Exists(Src)) throw new FileNotFoundException("Quelle nicht gefunden: " + Src);
                // Trimming trailing separators makes a folder path like D:\Data\ yield the name
                // Data.
                var name = Path.GetFileName(Src.TrimEnd('/', '\\', ':'));
                var dest = Dest;
                // Only the exact setting Backup adds a subfolder named after the source, an
                // underscore and the current date as yyyyMMdd.
                if (Setting == "Backup") Directory.CreateDirectory(dest = Path.Combine(Dest, name + "_" + DateTime.Now.ToString("yyyyMMdd")));
                // A file or URL source aimed at an existing folder is written inside it under its
                // own name.
                if (Directory.Exists(dest) && !isDir) dest = Path.Combine(dest, name);
                if (isUrl) new WebClient().DownloadFile(Src, dest);
                else if (Dest.Contains("://")) new WebClient().UploadFile(Dest, Src);
                else if (isDir) CopyDir(Src, dest);
                else
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(dest)));
                    File.Copy(Src, dest, true);
                }
                LoggerX.Write("Kopiert: {0} -> {1}".FormatWith(Src, dest));
            }
            catch (Exception ex) when (!throwError)
            {
                // Reached only when throwError is false; otherwise the exception propagates
                // unchanged.
                LoggerX.Write(ex.MessageX(true, false), TraceEventType.Error);
            }
        }

        static void CopyDir(string src, string dest)
        {
            Directory.CreateDirectory(dest);
            foreach (var f in Directory.GetFiles(src)) File.Copy(f, Path.Combine(dest, Path.GetFileName(f)), true);
            foreach (var d in Directory.GetDirectories(src)) CopyDir(d, Path.Combine(dest, Path.GetFileName(d)));
        }
    }
}
