/*
 * Starts the WinForms program by setting visual style and text rendering defaults, initializing
 * EnvironmentX from whether any arguments were given and TaskX with 20, then running Form1.
 * Exceptions on GUI threads are routed to a dialog, and anything else that escapes startup or the
 * run call is caught below and shown the same way.
 */
using System;
using System.Windows.Forms;
using SOLRATIA.Tools;
using SOLRATIA.Tools.Forms;
using RS.Tools.Forms;
using Application = System.Windows.Forms.Application;

namespace WinCheck
{
    static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            try
            {

                #region Laufzeitumgebung initialisieren

                Application.EnableVisualStyles();
                // This must run before any window is created, or WinForms throws
                // InvalidOperationException.
                Application.SetCompatibleTextRenderingDefault(false);


                // Umgebung initialisieren
                EnvironmentX.Init(args.AnyX());

                // TaskX initialisieren
                TaskX.Init(20);

                #endregion


                // Globaler Fehlerbehandlungsdialog für GUI Threads
                Application.ThreadException += (s, e) => e.Exception.GlobalExceptionDlg();


                // Under Mono, Form1 runs with the plain WinForms message loop instead of the MyApp
                // host.
                if (EnvironmentX.IsMono)
                {
                    Application.Run(new Form1());
                }
                else
                {
                    // VisualBasic Applicationklasse verwenden => eigene Form1Settings.Settings für die Form1-Klasse!!!
                    new MyApp(typeof(Form1)).Run(args);
                }
            }
            catch (Exception ex)
            {
                // This catches errors raised before the ThreadException handler is attached, and
                // any that escape the run calls.
                ExtensionsWin.GlobalExceptionDlg(ex);
            }
        }
    }
}
