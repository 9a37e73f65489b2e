/*
 * Runs a three-page wizard that follows whichever device the DeviceManage reports as active. On
 * load it finds the program's folder, may start services, launches helper programs from that
 * folder, then creates the DeviceManage and passes it to the upload and options pages. A
 * one-second timer and the upload page's ActiveChanged event both store the active device in
 * devActive and push it to those pages, and the account page reads devActive when opened. Buttons
 * move wizardPages1.SelectedIndex between 0 (upload), 1 (options) and 2 (frame settings), and
 * closing unloads the device manager.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using SmartDisplay.Properties;
using System.IO;
using TeldaTia;
using FcnInstUtil;

namespace SmartDisplay
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Returns the matching top-level window handle as an int, or 0 when none matches, so
        /// callers test against 0.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "FindWindow")]
        public static extern int FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Posts WM_CLOSE (0x0010) to the server window without waiting for it to handle the
        /// message.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "PostMessage")]
        public static extern int PostMessage(int hWnd, uint Msg, int wParam, int lParam);

        /// <summary>
        /// Created in Form1_Load from the form's window handle and null before that, which is why
        /// the timer checks it.
        /// </summary>
        public DeviceManage devManage;
        /// <summary>
        /// Last device returned by GetActiveDevice, refreshed on each tick and on ActiveChanged,
        /// then read when the account page opens.
        /// </summary>
        public DeviceNode devActive;

        /// <summary>
        /// Set by GetOSVersion; LaunchService compares it against the exact strings "Vista" and
        /// "Windows7".
        /// </summary>
        private string OSversion = "";
        /// <summary>
        /// 64 or 32 from the pointer size, left at 0 for any other size.
        /// </summary>
        private int is32or64;

        public Form1()
        {
            InitializeComponent();

            // The OS name is fixed here so that LaunchService, called later from Form1_Load, can
            // read it.
            GetOSVersion();
        }

        private void GetOSVersion()
        {
            OSversion = "Unknown";
            OperatingSystem osv = System.Environment.OSVersion;
            // NT version 5.1 is XP, and the service pack text is matched exactly, so any other
            // text, empty included, gives "XPSP1".
            if (osv.Platform == System.PlatformID.Win32NT && osv.Version.Major == 5 && osv.Version.Minor == 1)
            {
                if(osv.ServicePack == "Service Pack 2")
                    OSversion = "XPSP2";
                else
                {
                    if (osv.ServicePack == "Service Pack 3")
                        OSversion = "XPSP3";
                    else
                        OSversion = "XPSP1";
                }
            }
            else
            {
                // 6.0 gives "Vista" and 6.1 gives "Windows7"; any other 6.x or other major version
                // keeps "Unknown".
                if(osv.Version.Major == 6)
                {
                    if (osv.Version.Minor == 0)
                    {
                        OSversion = "Vista";
                    }
                    else
                    {
                        if (osv.Version.Minor == 1)
                        {
                            OSversion = "Windows7";
                        }
                    }
                }
            }
            // IntPtr.Size follows the process's bitness, so a 32-bit process on a 64-bit OS
            // records 32.
            if(IntPtr.Size == 8)
                is32or64 = 64;
            else
            if(IntPtr.Size == 4)
                is32or64 = 32;
        }

        /// <summary>
        /// Empty until GetCurrentPath runs; after that it ends with a backslash so file names can
        /// be appended directly.
        /// </summary>
        private string strCurrentPath = "";

        /// <summary>
        /// Keeps the folder of the given file path, e.g. "dir\app.exe" becomes "dir\".
        /// </summary>
        private void GetCurrentPath(string strFilePath)
        {
            System.IO.FileInfo fileinfo = new FileInfo(strFilePath);

            if (fileinfo != null)
            {
                strCurrentPath = fileinfo.DirectoryName;
            }
            else
            {
                strCurrentPath = System.IO.Directory.GetCurrentDirectory();
            }

            if (!strCurrentPath.EndsWith("\\"))
                strCurrentPath += "\\";
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            int i = 0;

            // The first command-line element is the program's own path, and only that one is used
            // to find the install folder.
            foreach (string s in Environment.GetCommandLineArgs())
            {
                if (++i == 1)
                {
                    GetCurrentPath(s);
                }
            }

            // The path has to be set first because the launch helpers build their executable paths
            // from strCurrentPath.
            LaunchService();

            LaunchOxygenServer();

            LaunchUpdateCenter();

            wizardPages1.SelectedIndex = 0;

            // Handle is valid in Load because the window already exists by then.
            devManage = new DeviceManage(this.Handle);
            if (null != devManage)
            {
                devManage.SetSoapEnable(true);
                devManage.Load();

                uploadFilePage1.SetDeviceManage(devManage);
                optionsPage1.SetDeviceManage(devManage);
                optionsPage1.SetIstallPath(strCurrentPath);
            }
            else
            {
                MessageBox.Show(this,
                     "Can't load device manager.",
                     "Contoso DreamScreen PC Software",
                     MessageBoxButtons.OK,
                     MessageBoxIcon.Error);

                Close();
            }
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            DialogResult dr = DialogResult.Yes;

            // Only user-initiated closes ask for confirmation; other reasons such as shutdown go
            // ahead with dr still Yes.
            if (CloseReason.UserClosing == e.CloseReason)
            {
                dr = MessageBox.Show(this,
                     "Do you want to exit PC Software ?",
                     "Contoso DreamScreen PC Software",
                     MessageBoxButtons.YesNo,
                     MessageBoxIcon.Question);
            }

            if (DialogResult.Yes == dr)
            {
                // Stops the server started by LaunchOxygenServer, found by its window class, if
                // that window exists.
                int h1 = FindWindow("SmartFrame Server", null);
                if (h1 != 0)
                {
                    PostMessage(h1, 0x0010, 0, 0);
                }
                devManage.Unload();
                e.Cancel = false;
            }
            else
            {
                // Cancelling keeps the form and its running helpers open.
                e.Cancel = true;
            }
        }

        private void Form1_KeyDown(object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// Fires every 1000 ms (set in the designer), so the pages follow device changes even
        /// without ActiveChanged.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (null != devManage)
            {
                devActive = devManage.GetActiveDevice();

                uploadFilePage1.UpdateUI(devActive);
                optionsPage1.UpdateUI(devActive);
            }
        }

        /// <summary>
        /// Refreshes at once instead of waiting for the next tick.
        /// </summary>
        private void uploadFilePage1_ActiveChanged(object sender, EventArgs e)
        {
            devActive = devManage.GetActiveDevice();

            uploadFilePage1.UpdateUI(devActive);
            optionsPage1.UpdateUI(devActive);    
        }

        private void uploadFilePage1_OptionsClicked(object sender, EventArgs e)
        {
            wizardPages1.SelectedIndex = 1;
        }

        private void optionsPage1_AccountClicked(object sender, EventArgs e)
        {
            // The account is read for devActive as of its last refresh, before page 2 is shown.
            frameSettingPage1.ReadAccount(devActive);
            frameSettingPage1.UpdateUI(devActive);
            wizardPages1.SelectedIndex = 2;
        }

        private void optionsPage1_BackClicked(object sender, EventArgs e)
        {
            wizardPages1.SelectedIndex = 0;
        }

        private void optionsPage1_PcUtilClicked(object sender, EventArgs e)
        {
  
        }

        private void frameSettingPage1_CancelClicked(object sender, EventArgs e)
        {
            wizardPages1.SelectedIndex = 1;
        }

        /// <summary>
        /// Save and Cancel both just return to the options page.
        /// </summary>
        private void frameSettingPage1_SaveClicked(object sender, EventArgs e)
        {
            wizardPages1.SelectedIndex = 1;
        }

        private void uploadFilePage1_MouseDown(object sender, MouseEventArgs e)
        {
           
        }

        private void LaunchOxygenServer()
        {
            // A window with the server class means it is already running, so no second copy is
            // started.
            int h0 = FindWindow("SmartFrame Server", null);

            if (h0 != 0)
            {
                return;
            }

            Process Proc0 = new Process();

            if (null != Proc0)
            {
                ProcessStartInfo StartInfo = new ProcessStartInfo();

                StartInfo.FileName = strCurrentPath + "httpsvr.exe";
                StartInfo.Arguments = "";
                StartInfo.UseShellExecute = true;

                Proc0.StartInfo = StartInfo;

                // Start failures are ignored, so a missing executable does not stop the form from
                // loading.
                try
                {
                    Proc0.Start();
                }
                catch
                {

                }
            }
        }

        private void LaunchUpdateCenter()
        {
            Process Proc0 = new Process();

            if (null != Proc0)
            {
                ProcessStartInfo StartInfo = new ProcessStartInfo();

                // A 64-bit process picks the 64-bit variant; either one runs minimized with
                // argument "1" in the install folder.
                if (IntPtr.Size == 8)
                {
                    StartInfo.FileName = strCurrentPath + "UpdateCenter64.exe";
                }
                else
                {
                    StartInfo.FileName = strCurrentPath + "UpdateCenter.exe";
                }
                StartInfo.WindowStyle = ProcessWindowStyle.Minimized;

                StartInfo.Arguments = "1";
                StartInfo.UseShellExecute = true;
                StartInfo.WorkingDirectory = strCurrentPath;
                Proc0.StartInfo = StartInfo;

                try
                {
                    Proc0.Start();
                }
                catch
                {

                }
            }
        }



        /// <summary>
        /// Only on Vista and Windows7 does it start SSDP and the UPnP host and set the network
        /// private; it returns false if any of these throws, and true otherwise, including on other
        /// OSes where it does nothing.
        /// </summary>
        private bool LaunchService()
        {
            if (OSversion == "Vista"  || OSversion == "Windows7")
            {
                try
                {
                    SvManager svmanager = new SvManager();
                    svmanager.StartSSDP();
                    svmanager.StartUPnPHost();

                    NwManager nwmanager = new NwManager();
                    nwmanager.SetPrivateNetwork();
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }


    }
}
