/*
 * Maintenance helpers: deleting old temp files, copying tools from the configured tools directory
 * that are missing or newer than local copies, writing a per-PC update status file, and building a
 * PC report listing outdated programs.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using RS.Tools.Backup;
using SOLRATIA.Tools;

namespace RS.Tools
{
    public class DirInfoMgr
    {
        public void DelTemp(TimeSpan age)
        {
            int count = 0;
            // Searches the whole temp tree; files that cannot be deleted, such as locked ones, are
            // skipped silently and not counted, and folders remain.
            foreach (var f in new DirectoryInfo(Path.GetTempPath()).GetFiles("*", SearchOption.AllDirectories).Where(x => DateTime.Now - x.LastWriteTime > age))
            {
                try
                {
                    f.Delete();
                    count++;
                }
                catch (Exception)
                {
                }
            }
            LoggerX.Write("{0} temporäre Dateien gelöscht: {1}".FormatWith(count, Path.GetTempPath()));
        }
    }

    public static class PrgMgr
    {
        internal static string PrgDir => AppDomain.CurrentDomain.BaseDirectory;

        public static FileInfo[] Programs(string dir) =>
            new DirectoryInfo(dir).GetFiles().Where(f => new[] { ".exe", ".dll" }.Contains(f.Extension.ToLowerInvariant())).ToArray();

        public static FileInfo[] Tools(bool all)
        {
            var dir = BackupMgr.ToolsDir.ToDirectoryInfoOrNull();
            // An unset or absent tools directory yields nothing; otherwise all returns every
            // program, else only those missing from the program directory or whose local copy is
            // older.
            return dir == null || !dir.Exists ? new FileInfo[0] : Programs(dir.FullName).Where(f =>
                all || !File.Exists(Path.Combine(PrgDir, f.Name)) || File.GetLastWriteTime(Path.Combine(PrgDir, f.Name)) < f.LastWriteTime).ToArray();
        }

        public static void DownloadTools(bool all, bool quiet)
        {
            foreach (var f in Tools(all))
            {
                // Existing local copies are overwritten.
                f.CopyTo(Path.Combine(PrgDir, f.Name), true);
                if (!quiet) LoggerX.Write("Aktualisiert: " + f.Name);
            }
        }
    }

    public class UpdStat
    {
        public string PcName { get; }
        public string[] UpdArr { get; }
        public string[] Prgs { get; }

        public UpdStat(string pcName, bool withPrgs, bool load)
        {
            PcName = pcName;
            UpdArr = load ? PrgMgr.Tools(false).Select(f => f.Name).ToArray() : new string[0];
            // Each entry holds the file name, its file version and its last write time as
            // yyyy-MM-dd HH:mm.
            Prgs = withPrgs ? PrgMgr.Programs(PrgMgr.PrgDir)
                .Select(f => "{0} {1} {2:yyyy-MM-dd HH:mm}".FormatWith(f.Name, f.FullName.ToVersionInfo().FileVersion, f.LastWriteTime)).ToArray() : new string[0];
        }

        public void Save(string dir)
        {
            Directory.CreateDirectory(dir);
            // Overwrites <PcName>.upd with a timestamp line, the outdated tools under [Updates]
            // and the program lines under [Programme].
            File.WriteAllLines(Path.Combine(dir, PcName + ".upd"), new[] { "Zeit: " + DateTime.Now, "[Updates]" }.Concat(UpdArr).Concat(new[] { "[Programme]" }).Concat(Prgs));
        }
    }

    public static class PcInfo
    {
        /// <summary>
        /// An empty list yields only the all-current line; otherwise each name follows on its own
        /// dash-prefixed line.
        /// </summary>
        public static string Text(string[] upd) => string.Join(Environment.NewLine, new[]
        {
            "PC-Info vom " + DateTime.Now,
            "Rechner:   " + Environment.MachineName,
            "Benutzer:  " + Environment.UserName,
            "CPUs:      " + Environment.ProcessorCount,
            EnvironmentX.AboutInfo(Assembly.GetEntryAssembly().EntryPoint.DeclaringType),
            "",
            upd.AnyX() ? "Veraltete Programme:" : "Alle Programme aktuell!"
        }.Concat(upd.Select(s => "- " + s)));

        public static string SavePcInfoFile(this string dir, string[] upd)
        {
            // The file is named after the machine and overwritten; dir must already exist, as
            // nothing here creates it.
            var file = Path.Combine(dir, Environment.MachineName + ".txt");
            File.WriteAllLines(file, new[] { Text(upd) });
            return file;
        }
    }
}
