/*
 * Defines one row control for an exception entry: a name box plus four orientation checkboxes over
 * a blue gradient. The row and every child share a focus flag set by GotFocus and cleared by
 * LostFocus, and each change repaints an orange border. A shared context menu offers Delete, which
 * disposes the row after confirmation. Setting Default locks the name to "Default" and empties
 * that menu, so the row cannot be deleted through it.
 */
#region Using directives

using System;
using System.Windows.Forms;
using System.Drawing;

using GradientFill = changeScreen_conf.Utilities.GradientFill;

#endregion

namespace changeScreen_conf
{
    public class exception : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.TextBox tbName;
        private System.Windows.Forms.CheckBox chkPortrait;
        private System.Windows.Forms.CheckBox chkReverseLandscape;
        private System.Windows.Forms.CheckBox chkReversePortrait;
        private System.Windows.Forms.CheckBox chkLandscape;
        private System.Windows.Forms.ContextMenu contextMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        #region Component Designer generated code
        
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tbName = new System.Windows.Forms.TextBox();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.chkPortrait = new System.Windows.Forms.CheckBox();
            this.chkReverseLandscape = new System.Windows.Forms.CheckBox();
            this.chkReversePortrait = new System.Windows.Forms.CheckBox();
            this.chkLandscape = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // tbName
            // 
            this.tbName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tbName.ContextMenu = this.contextMenu1;
            this.tbName.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.tbName.Location = new System.Drawing.Point(4, 5);
            this.tbName.Name = "tbName";
            this.tbName.Size = new System.Drawing.Size(128, 19);
            this.tbName.TabIndex = 0;
            this.tbName.GotFocus += new System.EventHandler(this.exception_GotFocus);
            this.tbName.LostFocus += new System.EventHandler(this.exception_LostFocus);
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.Add(this.menuItem1);
            this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "Delete";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // chkPortrait
            // 
            this.chkPortrait.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.chkPortrait.ContextMenu = this.contextMenu1;
            this.chkPortrait.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.chkPortrait.Location = new System.Drawing.Point(138, 7);
            this.chkPortrait.Name = "chkPortrait";
            this.chkPortrait.Size = new System.Drawing.Size(15, 15);
            this.chkPortrait.TabIndex = 1;
            this.chkPortrait.GotFocus += new System.EventHandler(this.exception_GotFocus);
            this.chkPortrait.LostFocus += new System.EventHandler(this.exception_LostFocus);
            // 
            // chkReverseLandscape
            // 
            this.chkReverseLandscape.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.chkReverseLandscape.ContextMenu = this.contextMenu1;
            this.chkReverseLandscape.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.chkReverseLandscape.Location = new System.Drawing.Point(168, 7);
            this.chkReverseLandscape.Name = "chkReverseLandscape";
            this.chkReverseLandscape.Size = new System.Drawing.Size(15, 15);
            this.chkReverseLandscape.TabIndex = 2;
            this.chkReverseLandscape.GotFocus += new System.EventHandler(this.exception_GotFocus);
            this.chkReverseLandscape.LostFocus += new System.EventHandler(this.exception_LostFocus);
            // 
            // chkReversePortrait
            // 
            this.chkReversePortrait.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.chkReversePortrait.ContextMenu = this.contextMenu1;
            this.chkReversePortrait.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.chkReversePortrait.Location = new System.Drawing.Point(198, 7);
            this.chkReversePortrait.Name = "chkReversePortrait";
            this.chkReversePortrait.Size = new System.Drawing.Size(15, 15);
            this.chkReversePortrait.TabIndex = 3;
            this.chkReversePortrait.GotFocus += new System.EventHandler(this.exception_GotFocus);
            this.chkReversePortrait.LostFocus += new System.EventHandler(this.exception_LostFocus);
            // 
            // chkLandscape
            // 
            this.chkLandscape.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.chkLandscape.ContextMenu = this.contextMenu1;
            this.chkLandscape.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.chkLandscape.Location = new System.Drawing.Point(228, 7);
            this.chkLandscape.Name = "chkLandscape";
            this.chkLandscape.Size = new System.Drawing.Size(15, 15);
            this.chkLandscape.TabIndex = 4;
            this.chkLandscape.GotFocus += new System.EventHandler(this.exception_GotFocus);
            this.chkLandscape.LostFocus += new System.EventHandler(this.exception_LostFocus);
            // 
            // exception
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ContextMenu = this.contextMenu1;
            this.Controls.Add(this.chkLandscape);
            this.Controls.Add(this.chkReversePortrait);
            this.Controls.Add(this.chkReverseLandscape);
            this.Controls.Add(this.chkPortrait);
            this.Controls.Add(this.tbName);
            this.Name = "exception";
            this.Size = new System.Drawing.Size(257, 29);
            this.Click += new System.EventHandler(this.exception_Click);
            this.GotFocus += new System.EventHandler(this.exception_GotFocus);
            this.LostFocus += new System.EventHandler(this.exception_LostFocus);
            this.ResumeLayout(false);
        }
        
        #endregion
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Once set true, the name and menu changes in the setter remain even if the property is
        /// later set back to false.
        /// </summary>
        bool _default = false;

        /// <summary>
        /// Shared by the row and its children, so focus on any of them draws the border.
        /// </summary>
        bool focused = false;

        public exception()
        {
            InitializeComponent();
        }

        public bool bReady()
        {
            // True only when no orientation box is checked.
            if (!chkPortrait.Checked && !chkLandscape.Checked && !chkReverseLandscape.Checked && !chkReversePortrait.Checked)
                return true;
            else
                return false;
        }

        #region Access
        public bool Default
        {
            get { return _default; }
            set
            {
                _default = value;
                if (_default)
                {
                    tbName.Text = "Default";
                    tbName.ReadOnly = true;
                    // Clearing the items leaves the menu with nothing to choose, so a Default row
                    // has no Delete command.
                    contextMenu1.MenuItems.Clear();
                }
            }
        }

        public bool bPortrait
        {
            get { return chkPortrait.Checked; }
            set { chkPortrait.Checked = value; }
        }

        public bool bReversePortrait
        {
            get { return chkReversePortrait.Checked; }
            set { chkReversePortrait.Checked = value; }
        }

        public bool bLandscape
        {
            get { return chkLandscape.Checked; }
            set { chkLandscape.Checked = value; }
        }

        public bool bReverseLandscape
        {
            get { return chkReverseLandscape.Checked; }
            set { chkReverseLandscape.Checked = value; }
        }

        public string sName
        {
            get { return tbName.Text; }
            set { tbName.Text = value; }
        }

        /// <summary>
        /// Left empty so the background painting below is all that is drawn.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            GradientFill.Fill(e.Graphics, //Drawing graphics
            new Rectangle(0, 0, this.Width, this.Height),
            Color.LightSteelBlue, 	//Top Left color
            Color.SteelBlue, 	//Bottom Right Color
            GradientFill.FillDirection.TopToBottom);
                if (focused)
                {
                    Pen p = new Pen(Color.DarkOrange, 2);
                    // Inset by one pixel with width and height minus three, so the 2-pixel pen
                    // stays inside the control; a 257x29 row gives a rectangle at (1,1) sized
                    // 254x26.
                    e.Graphics.DrawRectangle(p, 1, 1, this.Width - 3, this.Height - 3);
                    p.Dispose();
                }
        }
        #endregion

        private void exception_GotFocus(object sender, EventArgs e)
        {
            focused = true;
            // Refresh repaints right away, so the border appears or disappears on the focus
            // change.
            this.Refresh();
        }

        private void exception_LostFocus(object sender, EventArgs e)
        {
            focused = false;
            this.Refresh();
        }

        private void exception_Click(object sender, EventArgs e)
        {
            this.Focus();
        }

        private void menuItem1_Click(object sender, EventArgs e)
        {
            // An empty name is deleted without asking; a named one needs a Yes in the dialog.
            if(tbName.Text != "")
            {
                if(MessageBox.Show("Are you sure you want to delete exception '" + tbName.Text + "'?", "Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                    this.Dispose();
            }
            else
                this.Dispose();
        }

        private void contextMenu1_Popup(object sender, EventArgs e)
        {
            // Focusing the row when the menu opens draws the border around the row about to be
            // deleted.
            this.Focus();
        }
    }

}
