using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TeldaTia
{
    /// <summary>
    /// The drop area of the upload page. Files and folders dropped on a locked frame that is not
    /// copying are queued; while the frame copies, the file and the progress are shown with a
    /// cancel control.
    /// </summary>
    public class UploadFile : UserControl
    {
        private spdLabel lbFileName;
        private ProgressBar pbProgress;
        private spdLabel spCancel;

        private DeviceNode devActive = null;

        public event EventHandler CancelTransmitClicked;

        public UploadFile()
        {
            InitializeComponent();

            DisplayProgress(false);
        }

        private void InitializeComponent()
        {
            this.lbFileName = new TeldaTia.spdLabel();
            this.pbProgress = new System.Windows.Forms.ProgressBar();
            this.spCancel = new TeldaTia.spdLabel();
            this.SuspendLayout();
            // 
            // lbFileName
            // 
            this.lbFileName.AutoEllipsis = true;
            this.lbFileName.BackColor = System.Drawing.Color.Transparent;
            this.lbFileName.CaptionText = "";
            this.lbFileName.ForeColor = System.Drawing.Color.White;
            this.lbFileName.Location = new System.Drawing.Point(24, 150);
            this.lbFileName.Name = "lbFileName";
            this.lbFileName.Size = new System.Drawing.Size(401, 23);
            this.lbFileName.TextAlign = TeldaTia.spdLabel.TextAlignType.Left;
            // 
            // pbProgress
            // 
            this.pbProgress.Location = new System.Drawing.Point(24, 178);
            this.pbProgress.Maximum = 1000;
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Size = new System.Drawing.Size(401, 20);
            // 
            // spCancel
            // 
            this.spCancel.BackColor = System.Drawing.Color.Transparent;
            this.spCancel.BackgroundImage = global::TeldaTia.Properties.Resources.textbutton_up;
            this.spCancel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.spCancel.CaptionText = "Cancel";
            this.spCancel.ForeColor = System.Drawing.Color.White;
            this.spCancel.Location = new System.Drawing.Point(143, 210);
            this.spCancel.Name = "spCancel";
            this.spCancel.Size = new System.Drawing.Size(164, 48);
            this.spCancel.TextAlign = TeldaTia.spdLabel.TextAlignType.Center;
            this.spCancel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.spCancel_MouseDown);
            this.spCancel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.spCancel_MouseUp);
            // 
            // UploadFile
            // 
            this.Controls.Add(this.lbFileName);
            this.Controls.Add(this.pbProgress);
            this.Controls.Add(this.spCancel);
            this.DoubleBuffered = true;
            this.Name = "UploadFile";
            this.Size = new System.Drawing.Size(449, 267);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.UploadFile_DragEnter);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.UploadFile_DragDrop);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Files can be taken only by a locked frame that is not copying.
        /// </summary>
        private bool CanTakeFiles()
        {
            return devActive != null && devActive.IsGuiLock() && !devActive.IsDownloading();
        }

        public void UpdateUI(DeviceNode devNode)
        {
            this.devActive = devNode;

            DownloadItem di = (devActive != null && devActive.IsDownloading()) ? devActive.GetDownloadItem() : null;
            if (di != null)
            {
                DisplayProgress(true);
                lbFileName.CaptionText = di.fi.Name;
                ulong total = devActive.ulTotalBytes;
                pbProgress.Value = (total > 0) ? (int)Math.Min(1000, devActive.ulDownloadBytes * 1000 / total) : 0;
            }
            else
            {
                DisplayProgress(false);
            }
            Cursor = CanTakeFiles() ? Cursors.Default : Cursors.No;
        }

        private void DisplayProgress(bool bEnable)
        {
            lbFileName.Visible = bEnable;
            pbProgress.Visible = bEnable;
            spCancel.Visible = bEnable;
        }

        private void UploadFile_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = (CanTakeFiles() && e.Data.GetDataPresent(DataFormats.FileDrop)) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        private void UploadFile_DragDrop(object sender, DragEventArgs e)
        {
            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (CanTakeFiles() && files != null)
            {
                devActive.SetFileList(files);
            }
        }

        private void spCancel_MouseDown(object sender, MouseEventArgs e)
        {
            spCancel.BackgroundImage = global::TeldaTia.Properties.Resources.textbutton_down;
        }

        private void spCancel_MouseUp(object sender, MouseEventArgs e)
        {
            spCancel.BackgroundImage = global::TeldaTia.Properties.Resources.textbutton_up;

            if (CancelTransmitClicked != null)
                CancelTransmitClicked(this, e);
        }
    }
}
