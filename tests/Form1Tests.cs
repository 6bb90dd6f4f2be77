using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace changeScreen_conf.Tests
{
    public class Form1Tests
    {
        const string Config = "/Windows/changescreen.config";

        public static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        public static System.Diagnostics.Process StartHelper()
        {
            return System.Diagnostics.Process.Start("/Windows/changeScreen.exe");
        }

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
            File.WriteAllText(Config, "1\r\nopera\r\nalbum");
            System.Diagnostics.Process helper = StartHelper();
            using (Form1 form = new Form1())
            {
                Assert.True(Field<CheckBox>(form, "chk180").Checked);
                Assert.Equal(new string[] { "opera", "album" }, Names(form));
                Assert.True(Field<CheckBox>(form, "chkEnabled").Checked);
                Assert.True(helper.WaitForExit(5000));
            }

            File.Delete(Config);
            using (Form1 form = new Form1())
            {
                Assert.Equal(new string[] { "opera", "teeter", "album" }, Names(form));
                Assert.False(Field<CheckBox>(form, "chkEnabled").Checked);
            }
        }
    }
}
