/*
 * A command-line entry point that parses switches and then runs its steps in a fixed order: about
 * text, help, temp cleanup, plugin listing, a backup or copy job, and a PC info report. Help is
 * shown when there are no arguments or when it is requested, and it returns 9 before any job runs.
 * A run that completes returns 0. Any exception, including an unknown switch, is printed in red
 * and returns 1. Log output goes to the console and to a system message file, and the console
 * title serves as the status bar.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using SOLRATIA.Tools;
using SOLRATIA.Tools.Data;
using RS.Tools;
using RS.Tools.Backup;

namespace WinCmd
{
    class Program
    {
        static int Main(string[] args)
        {
            // With no arguments at all, help is shown and none of the jobs run.
            bool showHelp = !args.AnyX();
            bool showAbout = false;
            bool infoRequest = false;
            // Info loading is on by default and only a "/no..." argument turns it off.
            bool infoLoad = true;
            bool infoUpd = false;
            bool infoShow = false;
            bool showWait = false;
            bool cleanupRequest = false;
            bool backupRequest = false;
            bool showPlugins = false;
            List<string> files = new List<string>();

            try
            {
                EnvironmentX.Init(false);
                EnvironmentX.StatBarFunc = (s) => Console.Title = s;
                LoggerX.LogOutFunc = (x) =>
                {
                    LoggerX.logWriteConsole(x, false, EnvironmentX.ExtMode);
                    LoggerX.logWriteSysMsgDatei(x);
                    return true;
                };

                FileVersionInfo ver = EnvironmentX.ExeFile.ToVersionInfo();
                LoggerX.Write("--- {0} ---".FormatWith(VersionInfo.ToStringX(ver)));

                foreach (var s in args)
                {
                    // Each switch matches by prefix, case-insensitive, and the first matching
                    // branch wins: "/no..." must be tested before any option starting with "/n",
                    // and "/MaxDays=30" falls to the else branch and throws as unknown.
                    if (s.StartsWithIC("/i")) infoRequest = true;
                    else if (s.StartsWithIC("/no")) infoLoad = false;
                    else if (s.StartsWithIC("/s")) infoShow = true;
                    else if (s.StartsWithIC("/u")) infoUpd = true;
                    else if (s.StartsWithIC("/c")) cleanupRequest = true;
                    else if (s.StartsWithIC("/b")) backupRequest = true;
                    else if (s.StartsWithIC("/w")) showWait = true;
                    else if (s.StartsWithIC("/l")) showPlugins = true;
                    else if (s.StartsWithIC("/v")) EnvironmentX.ExtMode = true;
                    else if (s.StartsWithIC("/a")) showAbout = true;
                    else if (s.StartsWithIC("/DIR=")) BackupMgr.BackupDir = s.Substring(5);
                    else if (s.StartsWithIC("/Days=")) BackupMgr.Days = s.Substring(6);
                    else if (s.StartsWithIC("/h") || s.StartsWithIC("/?")) showHelp = true;
                    else
                    {
                        if (s.StartsWith("/")) throw new Exception("Unbekannter Aufrufparameter: " + s);
                        // For arguments that are not switches, an .ini path replaces the backup
                        // definition file. Every other argument is kept in order as a source or
                        // destination for the copy job.
                        if (s.EndsWithIC(".ini")) BackupMgr.DefIni = new IniFile(s);
                        else files.Add(s);
                    }
                }
                
                // This is applied after the whole list is parsed, so "/v" anywhere among the
                // arguments raises the log level for the entire run.
                if (EnvironmentX.ExtMode) LoggerX.LogLevel = System.Diagnostics.TraceEventType.Verbose;
                // The manager is created only after the static BackupDir, Days and DefIni settings
                // have been assigned from the arguments.
                var mgr = new BackupMgr();

                if (showAbout)
                {
                    Console.WriteLine(EnvironmentX.AboutInfo(typeof(Program)));
                    Console.WriteLine("Uptime:    " + TimeSpan.FromMilliseconds(Environment.TickCount).ToStringX());
                    Console.WriteLine("InfoDir:   " + BackupMgr.InfoDir);
                    Console.WriteLine("BackupDef: " + BackupMgr.DefIni.File);
                    Console.WriteLine("BackupDir: " + BackupMgr.BackupDir);
                    Console.WriteLine();
                }

                if (showHelp)
                {
                    Console.WriteLine("Aufruf:");
                    Console.WriteLine(@"- WinCmd.exe /About");
                    Console.WriteLine(@"- WinCmd.exe /Info [/Update] [/NoLoad] [/DIR=<dir>]");
                    Console.WriteLine(@"- WinCmd.exe /Cleanup [/Days=7]");
                    Console.WriteLine(@"- WinCmd.exe /Backup C: [/DIR=<dir>] [/Days=7] [/MaxDays=30]");
                    Console.WriteLine(@"- WinCmd.exe [SrcFile/URL] [DestFile/URL]");
                    Console.WriteLine();

                    Console.WriteLine(@"Allgemeine Optionen:");
                    Console.WriteLine(@"  [/Wait] [/Show] [/Verbose] [/?]");

                    ConsoleX.WaitKey(TimeSpan.Zero);
                    // Help returns before cleanup, backup, copy or info, even if other switches
                    // were also given.
                    return 9;
                }
                else
                {
                    if (cleanupRequest)
                    {
                        var tMgr = new DirInfoMgr();
                        // The cleanup age is the global delay plus 12 hours. For example, a Delay
                        // of 7 days passes 7 days 12 hours.
                        tMgr.DelTemp(mgr.GlobalDef.Delay + TimeSpan.FromHours(12));
                    }

                    if (showPlugins) LoggerX.Write(PluginMgr.PluginInfo, System.Diagnostics.TraceEventType.Verbose);

                    // "/Backup" without file arguments runs the configured backup. When file
                    // arguments are given, they define the job, and "/Backup" only selects the
                    // "Backup" setting name instead of an empty one.
                    if (backupRequest && (!files.AnyX()))
                    {
                        mgr.Exec();
                    }
                    else if (files.Count > 0)
                    {
                        var para = BackupMgr.CreateParaFromFiles(files.ToArray());
                        var settingName = backupRequest ? "Backup" : "";

                        var job = para.CreateJob(settingName);
                        job.Exec(true);
                    }

                    if (infoRequest)
                    {
                        var dir = BackupMgr.BackupDir.ToDirectoryInfoOrNull();
                        // If BackupDir is missing or not writable, the report goes to InfoDir
                        // instead, since AccessStatus values rank below ExistsWriteAccess. If
                        // neither directory resolves, the info step is skipped without a message.
                        if (EnvironmentX.CheckDirAccess(dir) < AccessStatus.ExistsWriteAccess) dir = BackupMgr.InfoDir.ToDirectoryInfoOrNull();
                        if (dir != null) doInfo(dir.FullName, infoLoad, infoShow, infoUpd);
                    }
                }

                EnvironmentX.StatBar("");
                LoggerX.Write("Programmlauf abgeschlossen", System.Diagnostics.TraceEventType.Verbose);
                // "/Wait" holds the console for up to 10 minutes, and otherwise there is only a
                // 0.1 second pause.
                ConsoleX.WaitKey(showWait ? TimeSpan.FromMinutes(10) : TimeSpan.FromSeconds(0.1));

                return 0;
            }
            catch (Exception ex)
            {
                ConsoleX.WriteLine(ConsoleColor.Red, ex.MessageX(true, true));
                ConsoleX.WriteLine(ConsoleColor.Red, "");
                if (EnvironmentX.ExtMode) ConsoleX.WriteLine(ConsoleColor.Red, ex.ToString());
                // The error path pauses 5 seconds unless "/Wait" was given, in which case WaitKey
                // gets TimeSpan.Zero, as it does for help.
                ConsoleX.WaitKey(showWait ? TimeSpan.Zero : TimeSpan.FromSeconds(5));
                return 1;
            }
        }

        /// <summary>
        /// Builds the update status for this machine, saves it to dir, and writes a PC info file
        /// listing any pending updates. It opens and lists them with showFlag, and starts the tool
        /// download only when updates are pending and updateFlag is set.
        /// </summary>
        public static void doInfo(string dir, bool loadFlag, bool showFlag, bool updateFlag)
        {
            Console.WriteLine();
            Console.WriteLine("PC-Info (Load={0}, Upd={1}): {2}".FormatWith(loadFlag, updateFlag, dir));

            var updStat = new UpdStat(Environment.MachineName, true, loadFlag);
            // The status is saved before the info file is written, and the same UpdArr drives the
            // file, the list and the update decision.
            updStat.Save(dir);

            string infoFile = dir.SavePcInfoFile(updStat.UpdArr);
            // "/Show" opens the written info file through EnvironmentX.Exec before the pending
            // entries are listed.
            if (showFlag) EnvironmentX.Exec(infoFile);

            if (updStat.UpdArr.AnyX())
            {
                if (showFlag)
                {
                    foreach (var s in updStat.UpdArr) ConsoleX.WriteLine(ConsoleColor.Yellow, "- " + s);
                }

                if (updateFlag)
                {
                    ConsoleX.WriteLine(ConsoleColor.Yellow, "--> Automatische Aktualisierung der Programme (separates Fenster)");
                    // This is reached only when UpdArr has entries and "/Update" was passed.
                    // Otherwise only the green "all current" line may print.
                    PrgMgr.DownloadTools(false, false);
                }
            }
            else
            {
                if (showFlag) ConsoleX.WriteLine(ConsoleColor.Green, "--> Alle Programme aktuell!");
            }
        }
    }
}
