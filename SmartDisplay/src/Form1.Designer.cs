namespace SmartDisplay
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.wizardPages1 = new TeldaTia.WizardPages();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.uploadFilePage1 = new TeldaTia.UploadFilePage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.optionsPage1 = new TeldaTia.OptionsPage();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.frameSettingPage1 = new TeldaTia.FrameSettingPage();
            this.wizardPages1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // wizardPages1
            // 
            this.wizardPages1.Alignment = System.Windows.Forms.TabAlignment.Bottom;
            this.wizardPages1.Controls.Add(this.tabPage1);
            this.wizardPages1.Controls.Add(this.tabPage2);
            this.wizardPages1.Controls.Add(this.tabPage3);
            this.wizardPages1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizardPages1.ItemSize = new System.Drawing.Size(1, 1);
            this.wizardPages1.Location = new System.Drawing.Point(0, 0);
            this.wizardPages1.Multiline = true;
            this.wizardPages1.Name = "wizardPages1";
            this.wizardPages1.SelectedIndex = 0;
            this.wizardPages1.Size = new System.Drawing.Size(808, 408);
            this.wizardPages1.TabIndex = 4;
            // 
            // tabPage1
            // 
            this.tabPage1.BackColor = System.Drawing.Color.Transparent;
            this.tabPage1.Controls.Add(this.uploadFilePage1);
            this.tabPage1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tabPage1.Location = new System.Drawing.Point(4, 4);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(800, 399);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "tabPage1";
            // 
            // uploadFilePage1
            // 
            this.uploadFilePage1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("uploadFilePage1.BackgroundImage")));
            this.uploadFilePage1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.uploadFilePage1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uploadFilePage1.Location = new System.Drawing.Point(0, 0);
            this.uploadFilePage1.Name = "uploadFilePage1";
            this.uploadFilePage1.Size = new System.Drawing.Size(800, 399);
            this.uploadFilePage1.TabIndex = 0;
            this.uploadFilePage1.ActiveChanged += new System.EventHandler(this.uploadFilePage1_ActiveChanged);
            this.uploadFilePage1.OptionsClicked += new System.EventHandler(this.uploadFilePage1_OptionsClicked);
            this.uploadFilePage1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.uploadFilePage1_MouseDown);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.optionsPage1);
            this.tabPage2.Location = new System.Drawing.Point(4, 4);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(800, 399);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // optionsPage1
            // 
            this.optionsPage1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("optionsPage1.BackgroundImage")));
            this.optionsPage1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.optionsPage1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.optionsPage1.Location = new System.Drawing.Point(0, 0);
            this.optionsPage1.Name = "optionsPage1";
            this.optionsPage1.Size = new System.Drawing.Size(800, 399);
            this.optionsPage1.TabIndex = 0;
            this.optionsPage1.AccountClicked += new System.EventHandler(this.optionsPage1_AccountClicked);
            this.optionsPage1.BackClicked += new System.EventHandler(this.optionsPage1_BackClicked);
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.frameSettingPage1);
            this.tabPage3.Location = new System.Drawing.Point(4, 4);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(800, 399);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "tabPage3";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // frameSettingPage1
            // 
            this.frameSettingPage1.BackColor = System.Drawing.Color.Transparent;
            this.frameSettingPage1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("frameSettingPage1.BackgroundImage")));
            this.frameSettingPage1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.frameSettingPage1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.frameSettingPage1.Location = new System.Drawing.Point(0, 0);
            this.frameSettingPage1.Name = "frameSettingPage1";
            this.frameSettingPage1.Size = new System.Drawing.Size(800, 399);
            this.frameSettingPage1.TabIndex = 0;
            this.frameSettingPage1.CancelClicked += new System.EventHandler(this.frameSettingPage1_CancelClicked);
            this.frameSettingPage1.SaveClicked += new System.EventHandler(this.frameSettingPage1_SaveClicked);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(808, 408);
            this.Controls.Add(this.wizardPages1);
            this.DoubleBuffered = true;
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Contoso DreamScreen PC Software";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.wizardPages1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private TeldaTia.WizardPages wizardPages1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.TabPage tabPage3;
        private TeldaTia.FrameSettingPage frameSettingPage1;
        private System.Windows.Forms.TabPage tabPage1;
        private TeldaTia.UploadFilePage uploadFilePage1;
        private TeldaTia.OptionsPage optionsPage1;
    }
}
