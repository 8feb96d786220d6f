/*
 * Logs an exception with type names and inner messages at error level, then shows the same text in
 * an error box.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace SOLRATIA.Tools.Forms
{
    public static class ExtensionsWin
    {
        public static void GlobalExceptionDlg(this Exception ex)
        {
            LoggerX.Write(ex.MessageX(true, true), TraceEventType.Error);
            MessageBox.Show(ex.MessageX(true, true), "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
