/*
 * Drives the configuration form through its private controls by reflection. The tests check how
 * the form reads and writes the config file and the startup shortcut under /Windows, and how it
 * stops and restarts the changeScreen helper process. Every test shares those files and that
 * process, so parallel runs are disabled for the assembly, and most tests first end any helper and
 * delete the files they depend on. AnswerMessageBox dismisses a modal box from a second thread so
 * that a click which shows one can return.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace changeScreen_conf.Tests
{
    public class Form1Tests
    {
        /// <summary>
        /// As the tests write it, the first line is a 0 or 1 flag that the form shows in chk180,
        /// and each following CRLF-separated line is one exception name.
        /// </summary>
        const string Config = "/Windows/changescreen.config";
        const string Shortcut = "/Windows/Startup/changescreen.lnk";

        /// <summary>
        /// GetField returns null when no private instance field has that name, so a wrong name
        /// fails here with a NullReferenceException.
        /// </summary>
        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        public static System.Diagnostics.Process StartHelper()
        {
            return System.Diagnostics.Process.Start("/Windows/changeScreen.exe");
        }

        internal static bool HelperRunning()
        {
            foreach (Process p in Process.GetProcesses())
                if (p.ProcessName == "changeScreen.exe")
                    return true;
            return false;
        }

        /// <summary>
        /// Kills every matching process, then waits 200 ms so the exits take effect before the next
        /// check or start.
        /// </summary>
        internal static void EndHelpers()
        {
            foreach (Process p in Process.GetProcesses())
                if (p.ProcessName == "changeScreen.exe")
                    p.Kill();
            Thread.Sleep(200);
        }

        /// <summary>
        /// DoEvents processes pending messages after Show, before the test touches the form.
        /// </summary>
        static Form1 Open()
        {
            Form1 form = new Form1();
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// The field is cast by its runtime type, and anything that is not a MenuItem falls to the
        /// Button cast.
        /// </summary>
        static void Click(Form1 form, string name)
        {
            object item = Field<object>(form, name);
            if (item is MenuItem)
                ((MenuItem)item).PerformClick();
            else
                ((Button)item).PerformClick();
        }

        /// <summary>
        /// Runs action, closing from another thread the first message box it shows; returns that
        /// box's title and text, or null when none was shown.
        /// </summary>
        static string[] AnswerMessageBox(ThreadStart action)
        {
            string[] shown = null;
            // done is set once action returns, which stops the watcher from polling forever when
            // no box appears.
            bool done = false;
            // Polls every 100 ms for an open form that has a private msgbox_text field and a
            // created handle. It records that form's title and text, then closes it through
            // BeginInvoke so that Close runs on the UI thread.
            Thread answer = new Thread(delegate()
            {
                while (!done)
                {
                    foreach (Form open in Application.OpenForms)
                    {
                        FieldInfo text = open.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (text != null && open.IsHandleCreated)
                        {
                            shown = new string[] { open.Text, (string)text.GetValue(open) };
                            open.BeginInvoke(new MethodInvoker(open.Close));
                            return;
                        }
                    }
                    Thread.Sleep(100);
                }
            });
            answer.Start();
            // action runs on this thread and blocks while the box is modal, and the watcher's
            // Close lets it return.
            action();
            done = true;
            // Joining before the return means shown holds whatever the watcher recorded.
            answer.Join();
            return shown;
        }

        /// <summary>
        /// CopyTo into a string array expects every list item to be a string.
        /// </summary>
        static string[] Names(Form1 form)
        {
            ListBox list = Field<ListBox>(form, "lbExceptions");
            string[] names = new string[list.Items.Count];
            list.Items.CopyTo(names, 0);
            return names;
        }

        [Fact]
        public void OpeningReadsTheConfigAndEndsTheHelper()
        {
            EndHelpers();
            // Flag 1 and two names: chk180 should be checked, both names should be listed in file
            // order, chkEnabled should be checked because the helper was running, and the helper
            // should exit within 5 seconds.
            File.WriteAllText(Config, "1\r\nopera\r\nalbum");
            System.Diagnostics.Process helper = StartHelper();
            using (Form1 form = new Form1())
            {
                Assert.True(Field<CheckBox>(form, "chk180").Checked);
                Assert.Equal(new string[] { "opera", "album" }, Names(form));
                Assert.True(Field<CheckBox>(form, "chkEnabled").Checked);
                Assert.True(helper.WaitForExit(5000));
            }

            // Without a config file, the form lists opera, teeter and album, and chkEnabled stays
            // unchecked because the helper was ended above.
            File.Delete(Config);
            using (Form1 form = new Form1())
            {
                Assert.Equal(new string[] { "opera", "teeter", "album" }, Names(form));
                Assert.False(Field<CheckBox>(form, "chkEnabled").Checked);
            }
        }

        [Fact]
        public void SaveWritesShortcutAndConfigAndStartsTheHelper()
        {
            EndHelpers();
            File.Delete(Config);
            File.Delete(Shortcut);
            Form1 form = Open();
            Field<CheckBox>(form, "chkStartup").Checked = true;
            Field<CheckBox>(form, "chkEnabled").Checked = true;
            Field<CheckBox>(form, "chk180").Checked = true;
            Field<TextBox>(form, "textBox1").Text = "tomtom";
            // button1 adds tomtom and menuItem2 saves. The form closes, the shortcut holds the 31#
            // line that runs changeScreen.exe with start, the config holds flag 1, the three
            // default names and tomtom, and the helper is running.
            Click(form, "button1");
            Click(form, "menuItem2");

            Assert.True(form.IsDisposed);
            Assert.Equal("31#\\Windows\\changeScreen.exe start", File.ReadAllText(Shortcut));
            Assert.Equal("1\r\nopera\r\nteeter\r\nalbum\r\ntomtom", File.ReadAllText(Config));
            Assert.True(HelperRunning());

            // Nothing changed: no config file is written.
            File.Delete(Config);
            form = Open();
            Click(form, "menuItem2");
            Assert.False(File.Exists(Config));
            EndHelpers();
        }

        [Fact]
        public void SaveStopsWhenTheShortcutCannotBeWritten()
        {
            File.Delete(Config);
            File.Delete(Shortcut);
            // Removing the Startup directory makes the shortcut write fail. The finally block
            // recreates it so that later tests still find it.
            Directory.Delete("/Windows/Startup");
            try
            {
                using (Form1 form = Open())
                {
                    Field<CheckBox>(form, "chkStartup").Checked = true;
                    Field<CheckBox>(form, "chk180").Checked = true;
                    // The save shows a modal error box, so the click runs inside AnswerMessageBox.
                    // Afterwards chkStartup is cleared, no config is written and the form stays
                    // open.
                    string[] shown = AnswerMessageBox(delegate() { Click(form, "menuItem2"); });

                    Assert.Equal("Error creating shortcut!", shown[1]);
                    Assert.False(Field<CheckBox>(form, "chkStartup").Checked);
                    Assert.False(File.Exists(Config));
                    Assert.False(form.IsDisposed);
                }
            }
            finally
            {
                Directory.CreateDirectory("/Windows/Startup");
            }
        }

        [Fact]
        public void UncheckingRunOnStartupDeletesTheShortcut()
        {
            // An existing shortcut file makes the form open with chkStartup checked.
            File.WriteAllText(Shortcut, "31#\\Windows\\changeScreen.exe start");
            Form1 form = Open();
            Assert.True(Field<CheckBox>(form, "chkStartup").Checked);
            Field<CheckBox>(form, "chkStartup").Checked = false;
            Click(form, "menuItem2");
            Assert.False(File.Exists(Shortcut));
        }

        [Fact]
        public void CancelRestartsTheHelperOnlyWhenItRan()
        {
            EndHelpers();
            // With the helper running when the form opens, Cancel through menuItem1 closes the
            // form and leaves a helper running. With no helper at open, Cancel leaves none
            // running.
            StartHelper();
            Form1 form = Open();
            Click(form, "menuItem1");
            Assert.True(form.IsDisposed);
            Assert.True(HelperRunning());

            EndHelpers();
            form = Open();
            Click(form, "menuItem1");
            Assert.False(HelperRunning());
        }

        [Fact]
        public void AddAndRemoveNames()
        {
            // Flag 0 with only opera, so any added name follows it.
            File.WriteAllText(Config, "0\r\nopera");
            using (Form1 form = Open())
            {
                TextBox box = Field<TextBox>(form, "textBox1");
                box.Text = "tomtom";
                // Adding clears the text box, so the second click, with an empty box, adds
                // nothing.
                Click(form, "button1");
                Assert.Equal("", box.Text);
                Click(form, "button1");
                Assert.Equal(new string[] { "opera", "tomtom" }, Names(form));

                ListBox list = Field<ListBox>(form, "lbExceptions");
                // Remove with no selection changes nothing, while removing with index 0 selected
                // drops opera.
                list.SelectedIndex = -1;
                Click(form, "button2");
                Assert.Equal(new string[] { "opera", "tomtom" }, Names(form));
                list.SelectedIndex = 0;
                Click(form, "button2");
                Assert.Equal(new string[] { "tomtom" }, Names(form));
            }
        }

        [Fact]
        public void HelpShowsItsMessage()
        {
            using (Form1 form = Open())
            {
                LinkLabel help = Field<LinkLabel>(form, "linkLabel1");
                // The link's click is raised through the protected Control.OnClick method. It runs
                // inside AnswerMessageBox because the handler shows a modal box titled Help.
                MethodInfo onClick = typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance);
                string[] shown = AnswerMessageBox(delegate() { onClick.Invoke(help, new object[] { EventArgs.Empty }); });
                Assert.Equal("Help", shown[0]);
            }
        }

        [Fact]
        public void ShowAppNamesReadsTheForegroundTitle()
        {
            using (Form1 form = Open())
            {
                // The cursor is placed at the centre of the form so that this form is the window
                // whose title is read. hActive is then polled for up to 5 seconds, 50 times 100
                // ms.
                Cursor.Position = form.PointToScreen(new Point(form.ClientSize.Width / 2, form.ClientSize.Height / 2));
                Click(form, "button3");
                Assert.Equal("Stop", Field<Button>(form, "button3").Text);
                for (int i = 0; i < 50 && form.hActive == IntPtr.Zero; i++)
                    Thread.Sleep(100);
                // The first pass, well before the next one a second later, reads the whole title.
                Thread.Sleep(300);
                Assert.Equal("changescreen config", form.sApp);

                // A second click stops the reading, and its background thread must end within 3
                // seconds.
                Click(form, "button3");
                Assert.True(Field<Thread>(form, "thread").Join(3000));
            }
        }
    }
}
