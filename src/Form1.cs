/*
 * Configuration screen for a separate program at \Windows\changescreen.exe. On opening, the form
 * records whether the startup shortcut exists and whether a process with that name is running, and
 * stops that process. It then loads the 180-degree flag and the exception names from the config
 * file, or falls back to three built-in names. Save applies any shortcut change, rewrites the
 * config only when something differs, and relaunches the program if Enabled is ticked; Cancel
 * relaunches it only if it was running when the form opened. "Show App Names" starts a thread that
 * draws the foreground window's title on screen once a second until the shared bThread flag is
 * cleared.
 */
#region Using directives
using System;
using System.Text;
using System.Windows.Forms;
using System.Threading; 
using System.Drawing;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.IO;
using System.Text.RegularExpressions;
using System.Diagnostics;
#endregion

namespace changeScreen_conf
{
    public class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Recreated on each start of the title-drawing loop; nothing joins the thread, and it
        /// stops only by reading bThread.
        /// </summary>
        ThreadStart start;
        Thread thread; 

        /// <summary>
        /// Snapshot taken by fillProcessList; the constructor reuses it to find the process to
        /// kill, so fillProcessList must run first.
        /// </summary>
        Process[] process;
        /// <summary>
        /// Exception names as loaded, kept to detect on Save whether the list box was edited.
        /// </summary>
        string[] sExceptions; 

        /// <summary>
        /// Written on every pass of the drawing thread.
        /// </summary>
        public System.Text.StringBuilder sActive = new System.Text.StringBuilder();
        public IntPtr hActive = IntPtr.Zero;
        public string sApp = "";

        /// <summary>
        /// Shortcut state at load; Save touches the shortcut only when the checkbox differs from
        /// this.
        /// </summary>
        bool bStartup = false;
        /// <summary>
        /// Whether the program was running when the form opened; Cancel relaunches it only in that
        /// case.
        /// </summary>
        bool bEnabled = false;

        /// <summary>
        /// 180-degree setting as loaded; a change to it alone is enough to rewrite the config file.
        /// </summary>
        bool b180 = false;

        /// <summary>
        /// Loop flag shared by the UI thread and StartFindWindow: true keeps the loop running, and
        /// clearing it ends the loop within about one second.
        /// </summary>
        public bool bThread = false; 
        /// <summary>
        /// Overlay drawing tools: red text on a white box with a black 2-pixel border.
        /// </summary>
        Brush b = new SolidBrush(Color.Red);
        Brush b2 = new SolidBrush(Color.White);
        Pen p = new Pen(Color.Black, 2);
        Font f = new Font(FontFamily.GenericSansSerif, 16, FontStyle.Bold);
        private MainMenu mainMenu1;
        private CheckBox chkStartup;
        private CheckBox chkEnabled;
        private MenuItem menuItem1;
        private MenuItem menuItem2;
        private TextBox textBox1;
        private Label label1;
        private ListBox lbExceptions;
        private Button button1;
        private Button button2;
        private LinkLabel linkLabel1;
        private CheckBox chk180;
        private Panel panel1;
        private Button button3;
        
        [DllImport("coredll", EntryPoint = "SHCreateShortcut")]
        public static extern Boolean SHCreateShortcut(String szShortcut, String szTarget);

        [DllImport("coredll", EntryPoint = "TerminateProcess")]
        public static extern bool TerminateProcess(IntPtr hProcess, int processid); 

        [DllImport("coredll", EntryPoint = "GetExitCodeProcess")]
        public static extern bool GetExitCodeProcess(IntPtr hProcess, out int lpExitCode); 

        #region DllImport
        [DllImport("coredll", EntryPoint = "GetDC")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("coredll", EntryPoint = "ReleaseDC")]
        public static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hWnd2);

        [DllImport("coredll", EntryPoint = "GetWindowText")]
        public static extern int GetWindowText(IntPtr hWnd, System.Text.StringBuilder lpString, int nMaxCount);
        
        [DllImport("coredll", EntryPoint = "GetForegroundWindow")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("coredll", EntryPoint = "GetWindowTextLength")]
        public static extern int GetWindowTextLength(IntPtr hWnd);
        #endregion
        
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clearing the flag here lets a running drawing thread leave its loop.
                bThread = false;

                //clean up objects here
                b.Dispose();
                b2.Dispose();
                p.Dispose();
                f.Dispose();

                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.chkStartup = new System.Windows.Forms.CheckBox();
            this.chkEnabled = new System.Windows.Forms.CheckBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lbExceptions = new System.Windows.Forms.ListBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.chk180 = new System.Windows.Forms.CheckBox();
            this.button3 = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "Cancel";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "Save";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // chkStartup
            // 
            this.chkStartup.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.chkStartup.Location = new System.Drawing.Point(3, 29);
            this.chkStartup.Name = "chkStartup";
            this.chkStartup.Size = new System.Drawing.Size(174, 20);
            this.chkStartup.TabIndex = 3;
            this.chkStartup.Text = "Run on Startup";
            // 
            // chkEnabled
            // 
            this.chkEnabled.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.chkEnabled.Location = new System.Drawing.Point(3, 3);
            this.chkEnabled.Name = "chkEnabled";
            this.chkEnabled.Size = new System.Drawing.Size(100, 20);
            this.chkEnabled.TabIndex = 2;
            this.chkEnabled.Text = "Enabled";
            // 
            // textBox1
            // 
            this.textBox1.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.textBox1.Location = new System.Drawing.Point(10, 115);
            this.textBox1.Name = "textBox1";
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.textBox1.Size = new System.Drawing.Size(171, 19);
            this.textBox1.TabIndex = 4;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(6, 96);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 14);
            this.label1.Text = "Exceptions";
            // 
            // lbExceptions
            // 
            this.lbExceptions.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.lbExceptions.Location = new System.Drawing.Point(10, 138);
            this.lbExceptions.Name = "lbExceptions";
            this.lbExceptions.Size = new System.Drawing.Size(220, 93);
            this.lbExceptions.TabIndex = 7;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(188, 115);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(42, 19);
            this.button1.TabIndex = 8;
            this.button1.Text = "Add";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(150, 237);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(80, 25);
            this.button2.TabIndex = 9;
            this.button2.Text = "Remove";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // linkLabel1
            // 
            this.linkLabel1.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Underline);
            this.linkLabel1.Location = new System.Drawing.Point(75, 96);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(40, 14);
            this.linkLabel1.TabIndex = 10;
            this.linkLabel1.Text = "Help";
            this.linkLabel1.Click += new System.EventHandler(this.linkLabel1_Click);
            // 
            // chk180
            // 
            this.chk180.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.chk180.Location = new System.Drawing.Point(3, 55);
            this.chk180.Name = "chk180";
            this.chk180.Size = new System.Drawing.Size(208, 20);
            this.chk180.TabIndex = 12;
            this.chk180.Text = "Always allow 180 Degree Rotations";
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(10, 237);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(134, 25);
            this.button3.TabIndex = 14;
            this.button3.Text = "Show App Names";
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // panel1
            // 
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(240, 268);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.chk180);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.lbExceptions);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.chkStartup);
            this.Controls.Add(this.chkEnabled);
            this.Controls.Add(this.panel1);
            this.Menu = this.mainMenu1;
            this.Name = "Form1";
            this.Text = "changeScreen Config";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Form1_Closing);
            this.ResumeLayout(false);
        }

        #endregion

        public Form1()
        {
            InitializeComponent();

            //check for startup file
            if (File.Exists("\\Windows\\Startup\\changescreen.lnk"))
            {
                chkStartup.Checked = true;
                bStartup = true; 
            }

            //check if processes are running
            chkEnabled.Checked = fillProcessList();

            //kill the running process
            for (int i = 0; i < process.Length; i++)
            {
                // Stops the first match only; the break skips any others.
                if (process[i].ProcessName.ToLower() == "changescreen.exe")
                {
                    process[i].Kill();
                    break;
                }
            }

            // Read after the checkbox is set from the process check, so it records
            // running-at-open, not the user's later choice.
            bEnabled = chkEnabled.Checked;

            //check for config file
            if (File.Exists("\\Windows\\changescreen.config"))
            {
                StreamReader r = new StreamReader("\\Windows\\changescreen.config");
                try
                {
                string[] sReads = Regex.Split(r.ReadToEnd(), "\r\n");
                    // One slot per name line, since the first line is the flag.
                    sExceptions = new string[sReads.Length - 1];
                    //read exceptions
                    for (int i = 0; i < sReads.Length; i++)
                    {
                        if (i == 0)
                        {
                            // Only an exact "0" means off; any other first line, including an
                            // empty one, turns the 180 setting on.
                            if (sReads[0] == "0")
                            {
                                chk180.Checked = false;
                                b180 = false; 
                            }
                            else
                            {
                                chk180.Checked = true;
                                b180 = true; 
                            }
                        }
                            else
                            {
                              sExceptions[i - 1] = sReads[i];
                            }
                    }
                }
                    catch { }

                // Runs after the empty catch, so the reader is closed even when parsing fails.
                r.Close(); 
                setExceptions(); 
            }
            else
            {
                // Used when no config file exists; these three names are written out only if Save
                // finds a change.
                sExceptions = new string[3] {"opera", "teeter", "album"}; 
                setExceptions(); 
            }



        }

        private bool fillProcessList()
        {
            // Stored in the process field for the constructor's kill loop.
            process = Process.GetProcesses();

            foreach (Process p in process)
            {
                if (p.ProcessName.ToLower() == "changescreen.exe")
                {
                    return true; 
                }
            }

            return false; 
        }

        private void StartChangeScreen(bool bSave)
        {
            //start processes
            if (!bSave || chkEnabled.Checked)
            {
                // Cancel (bSave false) launches only when the program was running at open; Save
                // launches only when Enabled is ticked. The empty branch is the Cancel case where
                // nothing was running.
                if (!bSave && !bEnabled)
                {
                }
                else
                {
                    System.Diagnostics.Process.Start("\\Windows\\changescreen.exe", "");
                }
            }
            
        }

        private void menuItem1_Click(object sender, EventArgs e)
        {
            StartChangeScreen(false);
            DisposeResources();
        }

        private void menuItem2_Click(object sender, EventArgs e)
        {
            // Declared outside the try so the catch can close a writer that opened before the
            // failure.
            StreamWriter w = null;
            //check for startup changes
            if (bStartup != chkStartup.Checked)
            {
                if (chkStartup.Checked)
                {
                    // The shortcut target passes "start" as an argument to changeScreen.exe.
                    if (!SHCreateShortcut("\\Windows\\Startup\\changescreen.lnk", "\\Windows\\changeScreen.exe start"))
                    {
                        MessageBox.Show("Error creating shortcut!"); 
                        // On failure the box is unticked and Save stops, so the config is not
                        // written and the program is not relaunched.
                        chkStartup.Checked = false;
                        return;
                    }
                }
                else
	            {
                    try
                    {
                        // Errors are ignored, including a shortcut that is already gone.
                        System.IO.File.Delete("\\Windows\\Startup\\changescreen.lnk");
                    }
                    catch { }
                }
            }


                //save exceptions file
                if (exceptionsChanged() || b180 != chk180.Checked)
            {
                try
                {
                    w = new StreamWriter("\\Windows\\changescreen.config", false);
                    w.Write(getExceptions());
                    w.Close();
                }
                catch (Exception e2)
                {
                    if (w != null)
                        w.Close(); 
                    MessageBox.Show("There was an error saving the exceptions list!\r\n\r\nError: "+e2.Message); 
                    // Refills the list box with the names as loaded, discarding the unsaved edits.
                    setExceptions(); 
                    return; 
                }
            }

            StartChangeScreen(true);
            DisposeResources();
        }

        private void setExceptions()
        {
            lbExceptions.Items.Clear(); 
            for(int i = 0; i < sExceptions.Length; i++)
            {
                lbExceptions.Items.Add(sExceptions[i]); 
            }
        }

        /// <summary>
        /// Builds the same format the constructor parses: "1" or "0", then one "\r\n" plus name per
        /// list entry, with no trailing newline.
        /// </summary>
        private string getExceptions()
        {
            string s = "";
            if (chk180.Checked)
            {
                s = "1";
            }
            else
            {
                s = "0";
            }
            for (int i = 0; i < lbExceptions.Items.Count; i++)
            {
                s += "\r\n";
                s += lbExceptions.Items[i].ToString();
            }
            return s; 
        }

        private bool exceptionsChanged()
        {
            // A count difference alone means changed; with equal counts each loaded name must
            // still be present. For example, loaded {opera, teeter} against a list of {opera,
            // album} has equal counts but teeter is missing, so the result is true.
            if (lbExceptions.Items.Count != sExceptions.Length)
                return true; 

            for (int i = 0; i < sExceptions.Length; i++)
            {
                if (!lbExceptions.Items.Contains(sExceptions[i]))
                    return true; 
            }
            return false; 
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Empty input is not added, but duplicates are not checked.
            if(textBox1.Text.Length > 0)
                lbExceptions.Items.Add(textBox1.Text);
            textBox1.Text = "";
        }

        private void button2_Click(object sender, EventArgs e)
        {
            try
            {
                // With nothing selected SelectedIndex is -1, so RemoveAt throws and the catch
                // turns the click into a no-op.
                lbExceptions.Items.RemoveAt(lbExceptions.SelectedIndex);
            }
            catch { }
        }

        private void linkLabel1_Click(object sender, EventArgs e)
        {
            MessageBox.Show("Enter application names for which you do not want the screen to change based on the Gsensor.\r\n\r\nYou do not need to enter the whole name of the application.  You can for example just write \"tomtom\" instead of the full application name \"Tomtom navigator\".\r\n\r\nThe names are NOT case sentitive!", "Help");
        }

        private void StartFindWindow()
        {
            // A zero handle gives the whole-screen device context, so the title is drawn over
            // every window, not inside this form.
            IntPtr hdc = GetDC(IntPtr.Zero);

            Graphics g = Graphics.FromHdc(hdc);
            Size S = Screen.PrimaryScreen.WorkingArea.Size;
            Size sSize = new Size();
            Rectangle r = new Rectangle();
            while (bThread)
            {
                hActive = GetForegroundWindow();
                // Sized to the reported length plus one for the terminator, and that capacity is
                // the limit passed to GetWindowText.
                sActive = new StringBuilder(GetWindowTextLength(hActive) + 1);
                GetWindowText(hActive, sActive, sActive.Capacity);
                sApp = sActive.ToString().ToLower();
                sSize = g.MeasureString(sApp, f).ToSize();

                // Centers the box on the working area with 8 pixels of padding per side; for
                // example, a 240x268 area and 100x20 text give a box at (62,116) sized 116x36. An
                // empty title keeps the previous rectangle.
                if(sApp != "")
                    r = new Rectangle((S.Width / 2) - (sSize.Width / 2) - 8, (S.Height / 2) - (sSize.Height / 2) - 8, sSize.Width + 16, sSize.Height + 16);
                
                // Only the left edge is clamped, so text wider than the screen starts at x = 0.
                if(r.X < 0)
                    r.X = 0;
                    
                g.FillRectangle(b2, r);
                g.DrawRectangle(p, r);
                
                
                // Text starts 8 pixels inside the box, matching the padding above.
                g.DrawString(
                sApp,
                f,
                b,
                r.X + 8,r.Y + 8);

                // This one-second sleep sets how long the loop can take to notice bThread turning
                // false.
                Thread.Sleep(1000);
            }
            try
            {
                // Reached only after the loop ends.
                ReleaseDC(IntPtr.Zero, hdc);
                g.Dispose();
            }
            catch { }
        }

        private void DisposeResources()
        {
            try
            {
                // Clearing the flag first lets the drawing thread end while the application exits.
                bThread = false;
                Application.Exit(); 
            }
            catch { }
        }

        private void button3_Click(object sender, EventArgs e)
        {
            if (button3.Text == "Stop")
            {
                bThread = false; 
                button3.Text = "Show App Names";
                // Raises the full-size panel over the controls and lowers it again, pumping
                // messages after each step, so the form is repainted after the overlay stops.
                panel1.BringToFront();
                Application.DoEvents(); 
                panel1.SendToBack();
                Application.DoEvents();
            }
            else
            {
                // Set before the thread starts, so the loop's first check passes.
                bThread = true; 
                start = new ThreadStart(StartFindWindow);

                thread = new Thread(start);

                thread.Start();
                button3.Text = "Stop";
            }
        }

        private void Form1_Closing(object sender, CancelEventArgs e)
        {
            // On close, a running drawing loop is told to stop, and a one-second wait, matching
            // the loop's sleep, gives it time to see the flag and release the screen context.
            if (bThread)
            {
                bThread = false;
                Cursor.Current = Cursors.WaitCursor;
                Thread.Sleep(1000);
            }
        }

        
    }
}
