/*
 * Main window showing the PC report in a read-only text box, listing tools in the tools directory
 * that are missing or newer than local copies.
 */
using System;
using System.Windows.Forms;
using RS.Tools;

namespace WinCheck
{
    public class Form1 : Form
    {
        public Form1()
        {
            Text = "WinCheck - PC-Info " + Environment.MachineName;
            Width = 640;
            Height = 480;
            var report = PcInfo.Text(new UpdStat(Environment.MachineName, false, true).UpdArr);
            Controls.Add(new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Text = report });
        }
    }
}
