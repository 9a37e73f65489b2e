using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TeldaTia
{
    /// <summary>
    /// The frame account settings: the S, F and P user names read from the frame, and boxes for each
    /// user name and password that Save writes to it.
    /// </summary>
    public class FrameSettingPage : UserControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer timer1;
        private spdLabel lbDeviceName;
        private spdLabel lbSUser;
        private spdLabel lbSPwd;
        private TextBox tbSUser;
        private TextBox tbSPwd;
        private spdLabel lbFUser;
        private spdLabel lbFPwd;
        private TextBox tbFUser;
        private TextBox tbFPwd;
        private spdLabel lbPUser;
        private spdLabel lbPPwd;
        private TextBox tbPUser;
        private TextBox tbPPwd;
        private spdLabel spSave;
        private spdLabel spCancel;

        private DeviceNode devActive = null;
        private bool bShowAccount = false;

        public event EventHandler SaveClicked;
        public event EventHandler CancelClicked;

        public FrameSettingPage()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.lbDeviceName = new TeldaTia.spdLabel();
            this.lbSUser = new TeldaTia.spdLabel();
            this.lbSPwd = new TeldaTia.spdLabel();
            this.tbSUser = new System.Windows.Forms.TextBox();
            this.tbSPwd = new System.Windows.Forms.TextBox();
            this.lbFUser = new TeldaTia.spdLabel();
            this.lbFPwd = new TeldaTia.spdLabel();
            this.tbFUser = new System.Windows.Forms.TextBox();
            this.tbFPwd = new System.Windows.Forms.TextBox();
            this.lbPUser = new TeldaTia.spdLabel();
            this.lbPPwd = new TeldaTia.spdLabel();
            this.tbPUser = new System.Windows.Forms.TextBox();
            this.tbPPwd = new System.Windows.Forms.TextBox();
            this.spSave = new TeldaTia.spdLabel();
            this.spCancel = new TeldaTia.spdLabel();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 250;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // lbDeviceName
            // 
            this.lbDeviceName.AutoEllipsis = true;
            this.lbDeviceName.BackColor = System.Drawing.Color.Transparent;
            this.lbDeviceName.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbDeviceName.ForeColor = System.Drawing.Color.White;
            this.lbDeviceName.Location = new System.Drawing.Point(40, 30);
            this.lbDeviceName.Name = "lbDeviceName";
            this.lbDeviceName.Size = new System.Drawing.Size(475, 36);
            this.lbDeviceName.TextAlign = TeldaTia.spdLabel.TextAlignType.Left;
            // 
            // lbSUser
            // 
            this.lbSUser.BackColor = System.Drawing.Color.Transparent;
            this.lbSUser.CaptionText = "S User";
            this.lbSUser.ForeColor = System.Drawing.Color.Silver;
            this.lbSUser.Location = new System.Drawing.Point(40, 110);
            this.lbSUser.Name = "lbSUser";
            this.lbSUser.Size = new System.Drawing.Size(150, 23);
            this.lbSUser.TextAlign = TeldaTia.spdLabel.TextAlignType.Right;
            // 
            // lbSPwd
            // 
            this.lbSPwd.BackColor = System.Drawing.Color.Transparent;
            this.lbSPwd.CaptionText = "Password";
            this.lbSPwd.ForeColor = System.Drawing.Color.Silver;
            this.lbSPwd.Location = new System.Drawing.Point(420, 110);
            this.lbSPwd.Name = "lbSPwd";
            this.lbSPwd.Size = new System.Drawing.Size(110, 23);
            this.lbSPwd.TextAlign = TeldaTia.spdLabel.TextAlignType.Right;
            // 
            // tbSUser
            // 
            this.tbSUser.Location = new System.Drawing.Point(200, 110);
            this.tbSUser.Name = "tbSUser";
            this.tbSUser.Size = new System.Drawing.Size(200, 23);
            // 
            // tbSPwd
            // 
            this.tbSPwd.Location = new System.Drawing.Point(540, 110);
            this.tbSPwd.Name = "tbSPwd";
            this.tbSPwd.Size = new System.Drawing.Size(200, 23);
            this.tbSPwd.UseSystemPasswordChar = true;
            // 
            // lbFUser
            // 
            this.lbFUser.BackColor = System.Drawing.Color.Transparent;
            this.lbFUser.CaptionText = "F User";
            this.lbFUser.ForeColor = System.Drawing.Color.Silver;
            this.lbFUser.Location = new System.Drawing.Point(40, 160);
            this.lbFUser.Name = "lbFUser";
            this.lbFUser.Size = new System.Drawing.Size(150, 23);
            this.lbFUser.TextAlign = TeldaTia.spdLabel.TextAlignType.Right;
            // 
            // lbFPwd
            // 
            this.lbFPwd.BackColor = System.Drawing.Color.Transparent;
            this.lbFPwd.CaptionText = "Password";
            this.lbFPwd.ForeColor = System.Drawing.Color.Silver;
            this.lbFPwd.Location = new System.Drawing.Point(420, 160);
            this.lbFPwd.Name = "lbFPwd";
            this.lbFPwd.Size = new System.Drawing.Size(110, 23);
            this.lbFPwd.TextAlign = TeldaTia.spdLabel.TextAlignType.Right;
            // 
            // tbFUser
            // 
            this.tbFUser.Location = new System.Drawing.Point(200, 160);
            this.tbFUser.Name = "tbFUser";
            this.tbFUser.Size = new System.Drawing.Size(200, 23);
            // 
            // tbFPwd
            // 
            this.tbFPwd.Location = new System.Drawing.Point(540, 160);
            this.tbFPwd.Name = "tbFPwd";
            this.tbFPwd.Size = new System.Drawing.Size(200, 23);
            this.tbFPwd.UseSystemPasswordChar = true;
            // 
            // lbPUser
            // 
            this.lbPUser.BackColor = System.Drawing.Color.Transparent;
            this.lbPUser.CaptionText = "P User";
            this.lbPUser.ForeColor = System.Drawing.Color.Silver;
            this.lbPUser.Location = new System.Drawing.Point(40, 210);
            this.lbPUser.Name = "lbPUser";
            this.lbPUser.Size = new System.Drawing.Size(150, 23);
            this.lbPUser.TextAlign = TeldaTia.spdLabel.TextAlignType.Right;
            // 
            // lbPPwd
            // 
            this.lbPPwd.BackColor = System.Drawing.Color.Transparent;
            this.lbPPwd.CaptionText = "Password";
            this.lbPPwd.ForeColor = System.Drawing.Color.Silver;
            this.lbPPwd.Location = new System.Drawing.Point(420, 210);
            this.lbPPwd.Name = "lbPPwd";
            this.lbPPwd.Size = new System.Drawing.Size(110, 23);
            this.lbPPwd.TextAlign = TeldaTia.spdLabel.TextAlignType.Right;
            // 
            // tbPUser
            // 
            this.tbPUser.Location = new System.Drawing.Point(200, 210);
            this.tbPUser.Name = "tbPUser";
            this.tbPUser.Size = new System.Drawing.Size(200, 23);
            // 
            // tbPPwd
            // 
            this.tbPPwd.Location = new System.Drawing.Point(540, 210);
            this.tbPPwd.Name = "tbPPwd";
            this.tbPPwd.Size = new System.Drawing.Size(200, 23);
            this.tbPPwd.UseSystemPasswordChar = true;
            // 
            // spSave
            // 
            this.spSave.BackColor = System.Drawing.Color.Transparent;
            this.spSave.BackgroundImage = global::TeldaTia.Properties.Resources.textbutton_up;
            this.spSave.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.spSave.CaptionText = "Save";
            this.spSave.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.spSave.ForeColor = System.Drawing.Color.White;
            this.spSave.Location = new System.Drawing.Point(429, 331);
            this.spSave.Name = "spSave";
            this.spSave.Size = new System.Drawing.Size(164, 48);
            this.spSave.TextAlign = TeldaTia.spdLabel.TextAlignType.Center;
            this.spSave.MouseDown += new System.Windows.Forms.MouseEventHandler(this.spSave_MouseDown);
            this.spSave.MouseUp += new System.Windows.Forms.MouseEventHandler(this.spSave_MouseUp);
            // 
            // spCancel
            // 
            this.spCancel.BackColor = System.Drawing.Color.Transparent;
            this.spCancel.BackgroundImage = global::TeldaTia.Properties.Resources.textbutton_up;
            this.spCancel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.spCancel.CaptionText = "Cancel";
            this.spCancel.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.spCancel.ForeColor = System.Drawing.Color.White;
            this.spCancel.Location = new System.Drawing.Point(611, 331);
            this.spCancel.Name = "spCancel";
            this.spCancel.Size = new System.Drawing.Size(164, 48);
            this.spCancel.TextAlign = TeldaTia.spdLabel.TextAlignType.Center;
            this.spCancel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.spCancel_MouseDown);
            this.spCancel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.spCancel_MouseUp);
            // 
            // FrameSettingPage
            // 
            this.Controls.Add(this.lbDeviceName);
            this.Controls.Add(this.lbSUser);
            this.Controls.Add(this.lbSPwd);
            this.Controls.Add(this.tbSUser);
            this.Controls.Add(this.tbSPwd);
            this.Controls.Add(this.lbFUser);
            this.Controls.Add(this.lbFPwd);
            this.Controls.Add(this.tbFUser);
            this.Controls.Add(this.tbFPwd);
            this.Controls.Add(this.lbPUser);
            this.Controls.Add(this.lbPPwd);
            this.Controls.Add(this.tbPUser);
            this.Controls.Add(this.tbPPwd);
            this.Controls.Add(this.spSave);
            this.Controls.Add(this.spCancel);
            this.DoubleBuffered = true;
            this.Name = "FrameSettingPage";
            this.Size = new System.Drawing.Size(808, 404);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Starts reading the account of a GUI-locked frame.
        /// </summary>
        public void ReadAccount(DeviceNode devNode)
        {
            // Only a frame that is GUI-locked is read; a null or unlocked frame is ignored and
            // nothing is requested.
            if (devNode != null && devNode.IsGuiLock())
            {
                devNode.ReadProperties();
            }
        }

        /// <summary>
        /// The user names are shown by the timer once the frame's account is no longer being read.
        /// </summary>
        public void UpdateUI(DeviceNode devNode)
        {
            this.devActive = devNode;

            lbDeviceName.CaptionText = (devActive != null) ? devActive.strFriendlyName : "";
            // bShowAccount is set only together with a non-null devActive, so the timer never
            // touches a null frame.
            bShowAccount = (devActive != null);
        }

        /// <summary>
        /// The timer polls every 250 ms. It fills the boxes once, after the read started by
        /// ReadAccount has finished.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (bShowAccount && !devActive.IsReading())
            {
                // This is cleared first so later ticks do not overwrite what the user types.
                bShowAccount = false;
                // The caption changes from strFriendlyName to strName once the read is done.
                lbDeviceName.CaptionText = devActive.strName;
                tbSUser.Text = devActive.strSUser;
                tbFUser.Text = devActive.strFUser;
                tbPUser.Text = devActive.strPUser;
                // Passwords are never shown. The boxes start empty, and Save writes whatever they
                // hold, empty or not.
                tbSPwd.Text = tbFPwd.Text = tbPPwd.Text = "";
                // The P pair is offered only where the frame supports it.
                tbPUser.Enabled = tbPPwd.Enabled = devActive.bPandoraSupport;
            }
        }

        private void spSave_MouseDown(object sender, MouseEventArgs e)
        {
            spSave.BackgroundImage = global::TeldaTia.Properties.Resources.textbutton_down;
        }

        private void spSave_MouseUp(object sender, MouseEventArgs e)
        {
            spSave.BackgroundImage = global::TeldaTia.Properties.Resources.textbutton_up;

            // Save copies all six boxes to the frame, including the P pair when it is disabled.
            // SaveClicked is raised even with no frame.
            if (devActive != null)
            {
                devActive.strSUser = tbSUser.Text;
                devActive.strSPwd = tbSPwd.Text;
                devActive.strFUser = tbFUser.Text;
                devActive.strFPwd = tbFPwd.Text;
                devActive.strPUser = tbPUser.Text;
                devActive.strPPwd = tbPPwd.Text;
                devActive.WriteProperties();
            }
            if (SaveClicked != null)
                SaveClicked(this, e);
        }

        private void spCancel_MouseDown(object sender, MouseEventArgs e)
        {
            spCancel.BackgroundImage = global::TeldaTia.Properties.Resources.textbutton_down;
        }

        private void spCancel_MouseUp(object sender, MouseEventArgs e)
        {
            spCancel.BackgroundImage = global::TeldaTia.Properties.Resources.textbutton_up;

            if (CancelClicked != null)
                CancelClicked(this, e);
        }
    }
}
