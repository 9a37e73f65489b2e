using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TeldaTia
{
    /// <summary>
    /// The options page: the frame account settings and the deletion of all files are offered for a
    /// GUI-locked frame; back returns to the upload page.
    /// </summary>
    public class OptionsPage : UserControl
    {
        private spdLabel lbDeviceName;
        private spdLabel spAccount;
        private spdLabel spDelete;
        private spdLabel spBack;

        public DeviceManage devManage = null;
        private DeviceNode devActive = null;
        private string strInstallPath = "";

        public event EventHandler AccountClicked;
        public event EventHandler BackClicked;

        public OptionsPage()
        {
            InitializeComponent();

            // With no frame, the caption is empty and the account and delete buttons start grey.
            UpdateUI(null);
        }

        private void InitializeComponent()
        {
            this.lbDeviceName = new TeldaTia.spdLabel();
            this.spAccount = new TeldaTia.spdLabel();
            this.spDelete = new TeldaTia.spdLabel();
            this.spBack = new TeldaTia.spdLabel();
            this.SuspendLayout();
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
            // spAccount
            // 
            this.spAccount.BackColor = System.Drawing.Color.Transparent;
            this.spAccount.BackgroundImage = global::TeldaTia.Properties.Resources.textbutton_up;
            this.spAccount.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.spAccount.CaptionText = "Frame Account";
            this.spAccount.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.spAccount.Location = new System.Drawing.Point(40, 110);
            this.spAccount.Name = "spAccount";
            this.spAccount.Size = new System.Drawing.Size(220, 48);
            this.spAccount.TextAlign = TeldaTia.spdLabel.TextAlignType.Center;
            this.spAccount.MouseDown += new System.Windows.Forms.MouseEventHandler(this.spAccount_MouseDown);
            this.spAccount.MouseUp += new System.Windows.Forms.MouseEventHandler(this.spAccount_MouseUp);
            // 
            // spDelete
            // 
            this.spDelete.BackColor = System.Drawing.Color.Transparent;
            this.spDelete.BackgroundImage = global::TeldaTia.Properties.Resources.textbutton_up;
            this.spDelete.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.spDelete.CaptionText = "Delete All Files";
            this.spDelete.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.spDelete.Location = new System.Drawing.Point(40, 170);
            this.spDelete.Name = "spDelete";
            this.spDelete.Size = new System.Drawing.Size(220, 48);
            this.spDelete.TextAlign = TeldaTia.spdLabel.TextAlignType.Center;
            this.spDelete.MouseDown += new System.Windows.Forms.MouseEventHandler(this.spDelete_MouseDown);
            this.spDelete.MouseUp += new System.Windows.Forms.MouseEventHandler(this.spDelete_MouseUp);
            // 
            // spBack
            // 
            this.spBack.BackColor = System.Drawing.Color.Transparent;
            this.spBack.BackgroundImage = global::TeldaTia.Properties.Resources.textbutton_up;
            this.spBack.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.spBack.CaptionText = "Back";
            this.spBack.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.spBack.ForeColor = System.Drawing.Color.White;
            this.spBack.Location = new System.Drawing.Point(611, 331);
            this.spBack.Name = "spBack";
            this.spBack.Size = new System.Drawing.Size(164, 48);
            this.spBack.TextAlign = TeldaTia.spdLabel.TextAlignType.Center;
            this.spBack.MouseDown += new System.Windows.Forms.MouseEventHandler(this.spBack_MouseDown);
            this.spBack.MouseUp += new System.Windows.Forms.MouseEventHandler(this.spBack_MouseUp);
            // 
            // OptionsPage
            // 
            this.Controls.Add(this.lbDeviceName);
            this.Controls.Add(this.spAccount);
            this.Controls.Add(this.spDelete);
            this.Controls.Add(this.spBack);
            this.DoubleBuffered = true;
            this.Name = "OptionsPage";
            this.Size = new System.Drawing.Size(808, 404);
            this.ResumeLayout(false);
        }

        public void SetDeviceManage(DeviceManage mgr)
        {
            this.devManage = mgr;
        }

        public void SetIstallPath(string path)
        {
            this.strInstallPath = path;
        }

        /// <summary>
        /// The account and delete actions are offered only for a frame that is present and
        /// GUI-locked.
        /// </summary>
        private bool IsLocked()
        {
            return devActive != null && devActive.IsGuiLock();
        }

        public void UpdateUI(DeviceNode devNode)
        {
            this.devActive = devNode;

            lbDeviceName.CaptionText = IsLocked() ? devActive.strFriendlyName : "";
            // Grey only marks a button as unavailable. The button still gets clicks, so each
            // handler checks IsLocked again.
            spAccount.ForeColor = IsLocked() ? Color.White : Color.Gray;
            spDelete.ForeColor = IsLocked() ? Color.White : Color.Gray;
        }

        private void spAccount_MouseDown(object sender, MouseEventArgs e)
        {
            spAccount.BackgroundImage = global::TeldaTia.Properties.Resources.textbutton_down;
        }

        private void spAccount_MouseUp(object sender, MouseEventArgs e)
        {
            spAccount.BackgroundImage = global::TeldaTia.Properties.Resources.textbutton_up;

            if (IsLocked() && AccountClicked != null)
                AccountClicked(this, e);
        }

        private void spDelete_MouseDown(object sender, MouseEventArgs e)
        {
            spDelete.BackgroundImage = global::TeldaTia.Properties.Resources.textbutton_down;
        }

        private void spDelete_MouseUp(object sender, MouseEventArgs e)
        {
            spDelete.BackgroundImage = global::TeldaTia.Properties.Resources.textbutton_up;

            // The && makes sure the dialog is shown, and devActive read, only for a locked frame.
            // Button2 (Cancel) is the default, so pressing Enter does not delete.
            if (IsLocked() && DialogResult.OK == MessageBox.Show(
                this,
                "Do you want to delete all files on the frame ?",
                "IXVEVO DreamScreen PC Software: " + devActive.strFriendlyName,
                MessageBoxButtons.OKCancel,
                MessageBoxIcon.Exclamation,
                MessageBoxDefaultButton.Button2))
            {
                devActive.DeleteAllFiles();
            }
        }

        private void spBack_MouseDown(object sender, MouseEventArgs e)
        {
            spBack.BackgroundImage = global::TeldaTia.Properties.Resources.textbutton_down;
        }

        private void spBack_MouseUp(object sender, MouseEventArgs e)
        {
            spBack.BackgroundImage = global::TeldaTia.Properties.Resources.textbutton_up;

            // Back is raised whatever the frame state.
            if (BackClicked != null)
                BackClicked(this, e);
        }
    }
}
