/*
 * A Windows Forms page for the active device: it shows the device name and its used and free
 * space, hosts an UploadFile control, and offers Options, Finished and Find Screen(s) buttons.
 * UpdateUI stores the device node, then shows or hides the space labels and greys buttons
 * depending on whether the node is GUI-locked. A one-second timer passes that node to the upload
 * control and refreshes the space figures. Tab strip events lock or unlock the manager's active
 * device. Each button swaps to a pressed image on mouse-down and restores it on mouse-up.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TeldaTia
{
    public class UploadFilePage : UserControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer timer1;

        private UploadFile uploadFile1;
        private spdLabel lbDeviceName;
        private spdLabel spOptions;
        private TabStrip tabStrip1;
        private spdLabel spdLabel1;
        private spdLabel spdLabel2;
        private spdLabel lbUsedSpace;
        private spdLabel lbFreeSpace;
        private spdLabel spDisconnect;
        private spdLabel spScan;

        public DeviceManage devManage = null;
        /// <summary>
        /// Null means no device; set only by UpdateUI and read by the timer and button handlers.
        /// </summary>
        private DeviceNode devActive = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The timer is created enabled with a 1000 ms interval, so ticks begin as soon as the
        /// page's message loop runs, even before UpdateUI is called.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UploadFilePage));
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.spScan = new TeldaTia.spdLabel();
            this.spDisconnect = new TeldaTia.spdLabel();
            this.lbFreeSpace = new TeldaTia.spdLabel();
            this.lbUsedSpace = new TeldaTia.spdLabel();
            this.spdLabel2 = new TeldaTia.spdLabel();
            this.spdLabel1 = new TeldaTia.spdLabel();
            this.spOptions = new TeldaTia.spdLabel();
            this.lbDeviceName = new TeldaTia.spdLabel();
            this.uploadFile1 = new TeldaTia.UploadFile();
            this.tabStrip1 = new TeldaTia.TabStrip();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // spScan
            // 
            this.spScan.AutoEllipsis = true;
            this.spScan.BackColor = System.Drawing.Color.Transparent;
            this.spScan.BackgroundImage = global::TeldaTia.Properties.Resources.textbutton_up;
            this.spScan.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.spScan.CaptionText = "Find Screen(s)";
            this.spScan.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.spScan.ForeColor = System.Drawing.Color.White;
            this.spScan.Location = new System.Drawing.Point(611, 277);
            this.spScan.Name = "spScan";
            this.spScan.Size = new System.Drawing.Size(164, 48);
            this.spScan.TabIndex = 30;
            this.spScan.TextAlign = TeldaTia.spdLabel.TextAlignType.Center;
            this.spScan.MouseDown += new System.Windows.Forms.MouseEventHandler(this.spScan_MouseDown);
            this.spScan.MouseUp += new System.Windows.Forms.MouseEventHandler(this.spScan_MouseUp);
            // 
            // spDisconnect
            // 
            this.spDisconnect.AutoEllipsis = true;
            this.spDisconnect.BackColor = System.Drawing.Color.Transparent;
            this.spDisconnect.BackgroundImage = global::TeldaTia.Properties.Resources.textbutton_up;
            this.spDisconnect.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.spDisconnect.CaptionText = "Finished";
            this.spDisconnect.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.spDisconnect.ForeColor = System.Drawing.Color.Gray;
            this.spDisconnect.Location = new System.Drawing.Point(40, 331);
            this.spDisconnect.Name = "spDisconnect";
            this.spDisconnect.Size = new System.Drawing.Size(164, 48);
            this.spDisconnect.TabIndex = 29;
            this.spDisconnect.TextAlign = TeldaTia.spdLabel.TextAlignType.Center;
            this.spDisconnect.MouseDown += new System.Windows.Forms.MouseEventHandler(this.spDisconnect_MouseDown);
            this.spDisconnect.MouseUp += new System.Windows.Forms.MouseEventHandler(this.spDisconnect_MouseUp);
            // 
            // lbFreeSpace
            // 
            this.lbFreeSpace.AutoEllipsis = true;
            this.lbFreeSpace.BackColor = System.Drawing.Color.Transparent;
            this.lbFreeSpace.CaptionText = "0 MB";
            this.lbFreeSpace.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbFreeSpace.ForeColor = System.Drawing.Color.White;
            this.lbFreeSpace.Location = new System.Drawing.Point(697, 77);
            this.lbFreeSpace.Name = "lbFreeSpace";
            this.lbFreeSpace.Size = new System.Drawing.Size(73, 23);
            this.lbFreeSpace.TabIndex = 28;
            this.lbFreeSpace.TextAlign = TeldaTia.spdLabel.TextAlignType.Left;
            // 
            // lbUsedSpace
            // 
            this.lbUsedSpace.AutoEllipsis = true;
            this.lbUsedSpace.BackColor = System.Drawing.Color.Transparent;
            this.lbUsedSpace.CaptionText = "0 MB";
            this.lbUsedSpace.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbUsedSpace.ForeColor = System.Drawing.Color.White;
            this.lbUsedSpace.Location = new System.Drawing.Point(588, 77);
            this.lbUsedSpace.Name = "lbUsedSpace";
            this.lbUsedSpace.Size = new System.Drawing.Size(73, 23);
            this.lbUsedSpace.TabIndex = 27;
            this.lbUsedSpace.TextAlign = TeldaTia.spdLabel.TextAlignType.Left;
            // 
            // spdLabel2
            // 
            this.spdLabel2.AutoEllipsis = true;
            this.spdLabel2.BackColor = System.Drawing.Color.Transparent;
            this.spdLabel2.CaptionText = "Free";
            this.spdLabel2.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.spdLabel2.ForeColor = System.Drawing.Color.Silver;
            this.spdLabel2.Location = new System.Drawing.Point(657, 77);
            this.spdLabel2.Name = "spdLabel2";
            this.spdLabel2.Size = new System.Drawing.Size(44, 23);
            this.spdLabel2.TabIndex = 26;
            this.spdLabel2.TextAlign = TeldaTia.spdLabel.TextAlignType.Right;
            // 
            // spdLabel1
            // 
            this.spdLabel1.AutoEllipsis = true;
            this.spdLabel1.BackColor = System.Drawing.Color.Transparent;
            this.spdLabel1.CaptionText = "Used";
            this.spdLabel1.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.spdLabel1.ForeColor = System.Drawing.Color.Silver;
            this.spdLabel1.Location = new System.Drawing.Point(544, 77);
            this.spdLabel1.Name = "spdLabel1";
            this.spdLabel1.Size = new System.Drawing.Size(46, 23);
            this.spdLabel1.TabIndex = 25;
            this.spdLabel1.TextAlign = TeldaTia.spdLabel.TextAlignType.Right;
            // 
            // spOptions
            // 
            this.spOptions.AutoEllipsis = true;
            this.spOptions.BackColor = System.Drawing.Color.Transparent;
            this.spOptions.BackgroundImage = global::TeldaTia.Properties.Resources.textbutton_up;
            this.spOptions.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.spOptions.CaptionText = "Options";
            this.spOptions.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.spOptions.ForeColor = System.Drawing.Color.White;
            this.spOptions.Location = new System.Drawing.Point(611, 331);
            this.spOptions.Name = "spOptions";
            this.spOptions.Size = new System.Drawing.Size(164, 48);
            this.spOptions.TabIndex = 23;
            this.spOptions.TextAlign = TeldaTia.spdLabel.TextAlignType.Center;
            this.spOptions.MouseDown += new System.Windows.Forms.MouseEventHandler(this.spOptions_MouseDown);
            this.spOptions.MouseUp += new System.Windows.Forms.MouseEventHandler(this.spOptions_MouseUp);
            // 
            // lbDeviceName
            // 
            this.lbDeviceName.AutoEllipsis = true;
            this.lbDeviceName.BackColor = System.Drawing.Color.Transparent;
            this.lbDeviceName.CaptionText = "Device Name";
            this.lbDeviceName.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbDeviceName.ForeColor = System.Drawing.Color.White;
            this.lbDeviceName.Location = new System.Drawing.Point(40, 70);
            this.lbDeviceName.Name = "lbDeviceName";
            this.lbDeviceName.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lbDeviceName.Size = new System.Drawing.Size(475, 36);
            this.lbDeviceName.TabIndex = 1;
            this.lbDeviceName.TextAlign = TeldaTia.spdLabel.TextAlignType.Left;
            // 
            // uploadFile1
            // 
            this.uploadFile1.AllowDrop = true;
            this.uploadFile1.BackColor = System.Drawing.Color.Transparent;
            this.uploadFile1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("uploadFile1.BackgroundImage")));
            this.uploadFile1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.uploadFile1.Cursor = System.Windows.Forms.Cursors.No;
            this.uploadFile1.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uploadFile1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.uploadFile1.Location = new System.Drawing.Point(167, 113);
            this.uploadFile1.Margin = new System.Windows.Forms.Padding(4);
            this.uploadFile1.Name = "uploadFile1";
            this.uploadFile1.Size = new System.Drawing.Size(449, 267);
            this.uploadFile1.TabIndex = 0;
            this.uploadFile1.CancelTransmitClicked += new System.EventHandler(this.uploadFile1_CancelTransmitClicked);
            // 
            // tabStrip1
            // 
            this.tabStrip1.BackColor = System.Drawing.SystemColors.Control;
            this.tabStrip1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tabStrip1.BackgroundImage")));
            this.tabStrip1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.tabStrip1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tabStrip1.Location = new System.Drawing.Point(0, 0);
            this.tabStrip1.Name = "tabStrip1";
            this.tabStrip1.Size = new System.Drawing.Size(808, 66);
            this.tabStrip1.TabIndex = 24;
            this.tabStrip1.ActiveChanged += new System.EventHandler(this.tabStrip1_ActiveChanged);
            this.tabStrip1.ActiveLeaved += new System.EventHandler(this.tabStrip1_ActiveLeaved);
            // 
            // UploadFilePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::TeldaTia.Properties.Resources.upload_bg;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Controls.Add(this.spScan);
            this.Controls.Add(this.spDisconnect);
            this.Controls.Add(this.lbFreeSpace);
            this.Controls.Add(this.lbUsedSpace);
            this.Controls.Add(this.spdLabel2);
            this.Controls.Add(this.spdLabel1);
            this.Controls.Add(this.spOptions);
            this.Controls.Add(this.lbDeviceName);
            this.Controls.Add(this.uploadFile1);
            this.Controls.Add(this.tabStrip1);
            this.DoubleBuffered = true;
            this.Name = "UploadFilePage";
            this.Size = new System.Drawing.Size(808, 404);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Raised on Options mouse-up and invoked without a null check, so a subscriber must be
        /// attached before the button is used.
        /// </summary>
        public event EventHandler OptionsClicked;
        public event EventHandler ActiveChanged;


        public UploadFilePage()
        {
            InitializeComponent();

            // The page starts with no device shown: space labels hidden and the name blank until
            // UpdateUI receives a locked device.
            DisplayInfo(false);
            lbDeviceName.CaptionText = "";
        }

        /// <summary>
        /// The same manager is shared with the tab strip; the tab strip handlers below dereference
        /// it, so this must run before they fire.
        /// </summary>
        public void SetDeviceManage(DeviceManage mgr)
        {
            this.devManage = mgr;
            tabStrip1.devManage = mgr;
        }

        public void UpdateUI(DeviceNode devNode)
        {
            this.devActive = devNode;

            // Space figures appear only for a locked device; Finished stays grey while download
            // items are queued.
            if (devActive != null && devActive.IsGuiLock())
            {
                DisplayInfo(true);
                lbDeviceName.CaptionText = devActive.strFriendlyName;
                spDisconnect.ForeColor = (devActive.GetDownloadItemNum() > 0) ? Color.Gray : Color.White;
            }
            else
            {
                DisplayInfo(false);
                lbDeviceName.CaptionText = "";
                lbUsedSpace.CaptionText = "0 MB";
                lbFreeSpace.CaptionText = "0 MB";

                spDisconnect.ForeColor = Color.Gray;
            }
            // Find Screen(s) is greyed whenever any device is set, matching its handlers, which
            // act only when devActive is null.
            spScan.ForeColor = (devActive != null) ? Color.Gray : Color.White;
        }

        private void DisplayInfo(bool bEnable)
        {
            if (bEnable)
            {
                spdLabel1.Visible = true;
                spdLabel2.Visible = true;
                lbUsedSpace.Visible = true;
                lbFreeSpace.Visible = true;
            }
            else
            {
                spdLabel1.Visible = false;
                spdLabel2.Visible = false;
                lbUsedSpace.Visible = false;
                lbFreeSpace.Visible = false;
            }
        }

        private void spOptions_MouseDown(object sender, MouseEventArgs e)
        {
            spOptions.BackgroundImage = global::TeldaTia.Properties.Resources.textbutton_down;
        }

        private void spOptions_MouseUp(object sender, MouseEventArgs e)
        {
            spOptions.BackgroundImage = global::TeldaTia.Properties.Resources.textbutton_up;

            OptionsClicked(this, e);
        }

        private void tabStrip1_ActiveChanged(object sender, EventArgs e)
        {
            // Activating a tab locks the manager's active device before subscribers are told, so a
            // following UpdateUI sees it locked.
            DeviceNode dev = devManage.GetActiveDevice();
            if (dev != null)
            {
                dev.SetGuiLock(true);
            }
            ActiveChanged(this, e);
        }

        private void tabStrip1_ActiveLeaved(object sender, EventArgs e)
        {
            DeviceNode dev = devManage.GetActiveDevice();
            if (dev != null)
            {
                dev.SetGuiLock(false);
            }
        }

        private void uploadFile1_CancelTransmitClicked(object sender, EventArgs e)
        {
            // Button2 makes Cancel the default, so pressing Enter keeps the copy running.
            if (devActive != null && DialogResult.OK == MessageBox.Show(
                this,
                "Do you want to cancel the file copying process ?",
                "IXVEVO DreamScreen PC Software: " + devActive.strFriendlyName,
                MessageBoxButtons.OKCancel,
                MessageBoxIcon.Exclamation,
                MessageBoxDefaultButton.Button2))
            {
                devActive.CancelTransmit();
            }
        }

        private void spDisconnect_MouseDown(object sender, MouseEventArgs e)
        {
            if (devActive != null)
            {
                // While copying, pressing Finished only warns; otherwise the press releases the
                // GUI lock and the release deactivates the device.
                if (!devActive.IsDownloading())
                {
                    spDisconnect.BackgroundImage = global::TeldaTia.Properties.Resources.textbutton_down;
                    devActive.SetGuiLock(false);
                }
                else
                {
                    MessageBox.Show(this, "Copying in progress.", "IXVEVO DreamScreen PC Software: " + devActive.strFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }

        private void spDisconnect_MouseUp(object sender, MouseEventArgs e)
        {
            // Deactivation re-checks IsDownloading, so a copy that starts between press and
            // release keeps the device active.
            if (devActive != null && !devActive.IsDownloading())
            {
                spDisconnect.BackgroundImage = global::TeldaTia.Properties.Resources.textbutton_up;
                devActive.SetActive(false);
            }
        }

        private void spScan_MouseDown(object sender, MouseEventArgs e)
        {
            if (devActive == null) // guard controlled by UpdateUI
            {
                spScan.BackgroundImage = global::TeldaTia.Properties.Resources.textbutton_down;
            }
        }

        private void spScan_MouseUp(object sender, MouseEventArgs e)
        {
            // The image is restored unconditionally because mouse-down may not have swapped it.
            spScan.BackgroundImage = global::TeldaTia.Properties.Resources.textbutton_up;

            if (devManage != null && devActive == null)
            {
                devManage.Research();
            }
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            uploadFile1.UpdateUI(devActive);

            // Integer division truncates; for example total 2097152 and free 524288 give used
            // 1572864 / 1024 = 1536 and free 512, shown as "1536 MB" and "512 MB".
            if (devActive != null)
            {
                // check space
                ulong ulUsedSpace = (devActive.ulTotalSpace - devActive.ulFreeSpace) / 1024;
                ulong ulFreeSpace = (devActive.ulFreeSpace) / 1024;
                lbUsedSpace.CaptionText = ulUsedSpace.ToString() + " MB";
                lbFreeSpace.CaptionText = ulFreeSpace.ToString() + " MB";
            }
        }
    }
}
