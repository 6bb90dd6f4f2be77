/*
 * With any command-line argument, waits 45 seconds, launches \Windows\changeScreen.exe and exits
 * without showing a form; with none, it runs the configuration form.
 */
#region Using directives

using System;
using System.Threading;
using System.Windows.Forms;

#endregion

namespace changeScreen_conf
{
    static class Program
    {
        [MTAThread]
        static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                Thread.Sleep(0);
                Application.DoEvents(); 
                Thread.Sleep(45000);
                Application.DoEvents(); 
                System.Diagnostics.Process.Start("\\Windows\\changeScreen.exe", "");

            }
            else
            Application.Run(new Form1());
        }
    }
}
