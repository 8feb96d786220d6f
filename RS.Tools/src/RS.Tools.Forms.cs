/*
 * Runs a Windows Forms application as a single instance, creating the main form from the given
 * type, which needs a parameterless constructor.
 */
using System;
using System.Windows.Forms;
using Microsoft.VisualBasic.ApplicationServices;

namespace RS.Tools.Forms
{
    public class MyApp : WindowsFormsApplicationBase
    {
        readonly Type formType;

        public MyApp(Type formType)
        {
            this.formType = formType;
            IsSingleInstance = true;
        }

        protected override void OnCreateMainForm() => MainForm = (Form)Activator.CreateInstance(formType);
    }
}
