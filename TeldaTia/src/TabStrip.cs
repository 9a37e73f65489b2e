using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TeldaTia
{
    /// <summary>
    /// One tab per frame of devManage, shown anew once a second. A click on another frame that is
    /// connected makes it the active one.
    /// </summary>
    public class TabStrip : UserControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer timer1;

        private const int TabWidth = 160;
        private const int TabMargin = 4;

        public DeviceManage devManage = null;

        public event EventHandler ActiveChanged;
        public event EventHandler ActiveLeaved;

        public TabStrip()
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
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // TabStrip
            // 
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "TabStrip";
            this.Size = new System.Drawing.Size(808, 66);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.TabStrip_MouseClick);
            this.ResumeLayout(false);
        }

        private Rectangle TabBounds(int index)
        {
            return new Rectangle(TabMargin + index * (TabWidth + TabMargin), TabMargin, TabWidth, ClientSize.Height - 2 * TabMargin);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (devManage == null)
                return;

            for (int i = 0; i < devManage.GetDeviceNum(); i++)
            {
                DeviceNode dev = devManage.GetDevice(i);
                Rectangle rc = TabBounds(i);
                // The active frame is marked; a frame that is not connected is grayed.
                if (dev.IsActive())
                {
                    using (Brush brush = new SolidBrush(Color.FromArgb(96, Color.White)))
                        e.Graphics.FillRectangle(brush, rc);
                }
                e.Graphics.DrawRectangle(Pens.Gray, rc);
                Color color = (dev.Status == DeviceInfo.DeviceStatus.Connect) ? Color.White : Color.Gray;
                TextRenderer.DrawText(e.Graphics, dev.strFriendlyName, Font, rc, color, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
            }
        }

        private void TabStrip_MouseClick(object sender, MouseEventArgs e)
        {
            if (devManage == null)
                return;

            for (int i = 0; i < devManage.GetDeviceNum(); i++)
            {
                DeviceNode dev = devManage.GetDevice(i);
                if (!TabBounds(i).Contains(e.Location))
                    continue;
                if (dev.Status != DeviceInfo.DeviceStatus.Connect || dev.IsActive())
                    return;

                // The old frame is still active while ActiveLeaved is raised.
                if (ActiveLeaved != null)
                    ActiveLeaved(this, e);
                DeviceNode old = devManage.GetActiveDevice();
                if (old != null)
                    old.SetActive(false);
                dev.SetActive(true);
                if (ActiveChanged != null)
                    ActiveChanged(this, e);
                Invalidate();
                return;
            }
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            Invalidate();
        }
    }
}
