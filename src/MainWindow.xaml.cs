/*
 * Keeps a hidden window that listens for a registered window message and, when its wParam is 56,
 * shows a modal ROGKeyDialog, unless IsFindACUWP finds a user package matching either name prefix.
 * The constructor exits early if such a package exists. On first run it writes a GPU preference
 * for its own executable, relaunches itself and shuts down. OnSourceInitialized hooks WndProc into
 * the message loop.
 */
using Windows.ApplicationModel;
using Windows.Management.Deployment;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows;
using System.Windows.Interop;

namespace ArmouryCrateKeyControl
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set while a dialog is open; ShowDialog keeps pumping messages, so without it a repeated
        /// message would open a nested dialog.
        /// </summary>
        private bool m_dialogshown = false;
        public bool m_isNR2301 = false;
        public MainWindow()
        {
            InitializeComponent();

            if (IsFindACUWP())
            {
                // Shutdown does not end the constructor, hence the return.
                Application.Current.Shutdown();
                return;
            }
            
            using var DX = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\DirectX\UserGpuPreferences");
            var process = System.Diagnostics.Process.GetCurrentProcess();
            // A missing value marks the first run; the relaunched copy finds the value and carries
            // on.
            if (DX.GetValue(process.MainModule.FileName) == null)
            {
                DX.SetValue(process.MainModule.FileName, "GpuPreference=1;");
                System.Diagnostics.Process.Start(process.MainModule.FileName);
                Application.Current.Shutdown();
            }

            // Flag 1 adds the message to the process filter so it can arrive from lower-integrity
            // senders.
            ChangeWindowMessageFilter(ACPI, 1);
        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            var source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(WndProc);

            this.Visibility = Visibility.Hidden;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern uint RegisterWindowMessage(string lpString);
        /// <summary>
        /// The same string yields the same message id in every process, so sender and receiver
        /// agree on it.
        /// </summary>
        uint ACPI = RegisterWindowMessage("ACPI Notification through ATKHotkey from BIOS");
        [DllImport("user32.dll", SetLastError = true)]
        static extern bool ChangeWindowMessageFilter(uint message, int dwFlag);

        IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (!m_dialogshown)
            {
                if ((uint)msg == ACPI)
                {
                    if (wParam.ToInt32() == 56)
                    {
                        if(!IsFindACUWP())
                        {
                            ROGKeyDialog dialog = new ROGKeyDialog(m_isNR2301);
                            dialog.Owner = this;
                            m_dialogshown = true;
                            dialog.ShowDialog();
                            m_dialogshown = false;
                        }
                    }
                }
            }
            // Zero is returned and handled stays false, so WPF still processes every message.
            return IntPtr.Zero;
        }
        // Return True only when AC UWP is exist
        bool IsFindACUWP()
        {
            var found = false;
            var PackManager = new PackageManager();
            var packages = PackManager.FindPackagesForUser(WindowsIdentity.GetCurrent().User.ToString());
            // Every package is checked, with no early exit; the result matches stopping at the
            // first hit.
            foreach (var p in packages)
            {
                if (p.Id.FullName.Contains("B9ECED6F.ArmouryCrate_") || p.Id.FullName.Contains("B9ECED6F.ArmouryCrateSE_"))
                {
                    found = true;
                }
            }
            return found;
        }
    }
}
