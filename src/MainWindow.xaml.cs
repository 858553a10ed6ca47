/*
 * Main VPN screen. It shows the chosen location, connects by writing a one-entry phonebook and
 * starting rasdial, and then polls the network interfaces on a timer until a PPP interface is up
 * or the attempt limit runs out. Once connected, a second timer shows the elapsed session time,
 * and the credentials are saved. Disconnecting writes "rasdial /d" into a batch file and runs it.
 * The phonebook and batch files live in a VPN folder under the user's personal folder, which
 * CreateConfFile prepares before each connect. Menu actions switch windows through Globals, the
 * same way the other windows do.
 */
using FontAwesome.WPF;
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using PeldeTor.Global;
using PeldeTor.Login;
using PeldeTor.Views;
using static PeldeTor.Global.Globals;

namespace PeldeTor
{
    public partial class MainWindow : Window
    {
        private static string DocumentPath
        {
            get
            {
                // This is the user's personal folder with \VPN appended. It holds the working
                // phonebook and the batch files.
                return System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\VPN";
            }
        }

        private static string FolderPath
        {
            get
            {
                // The VPN folder beside the executable, whatever the working directory is.
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VPN");
            }
        }

        private DispatcherTimer timer;
        private System.Diagnostics.Stopwatch stopWatch;

        private static DispatcherTimer ConnectedCheckTimer;

        private bool isMenuOpen = false;
        /// <summary>
        /// This counts connection-check ticks for the current attempt. It is reset on success or
        /// timeout.
        /// </summary>
        private int count = 0;

        public MainWindow()
        {
            InitializeComponent();

            Globals.MainWindow = this;
            Globals.IsLogin = true;

            this.Title = Globals.APP_NAME + Globals.APP_VERSION;

            SetInitUI();
            CreateConfFile();
        }

        public void CreateConfFile()
        {
            // Each file is created only when it is missing, so calling this again before every
            // connect is harmless.
            if (!Directory.Exists(DocumentPath))
                Directory.CreateDirectory(DocumentPath);

            if (!File.Exists(DocumentPath + @"\VpnConnection.pbk"))
            {
                // The template phonebook comes from the VPN folder beside the executable.
                // File.Copy throws if it is not there.
                File.Copy(FolderPath + @"\VpnConnection.pbk", DocumentPath + @"\VpnConnection.pbk");
            }

            if (!File.Exists(DocumentPath + @"\VpnConnection.bat"))
                File.Create(DocumentPath + @"\VpnConnection.bat").Dispose();

            if (!File.Exists(DocumentPath + @"\VpnDisconnect.bat"))
                File.Create(DocumentPath + @"\VpnDisconnect.bat").Dispose();
        }

        public void SetInitUI()
        {
            if (!Globals.IsSelected)
            {
                // When nothing has been selected, the first free location is the default.
                // FreeLocations must therefore have at least one entry. TryConnect uses the same
                // rule for the server address.
                LocationData item = Globals.FreeLocations[0];

                imgFlag.Source = item.ImageData;
                txtLocationName.Text = item.LocationName;
            }
            else
            {
                imgFlag.Source = Globals.SelectedLocation.ImageData;
                txtLocationName.Text = Globals.SelectedLocation.LocationName;
            }
        }

        private void TryConnect(object sender, RoutedEventArgs e)
        {
            imgConnecting.Visibility = Visibility.Visible;
            btnConnect.Visibility = Visibility.Hidden;
            btnDisconnect.Visibility = Visibility.Hidden;

            CreateConfFile();

            // This rewrites the whole phonebook with a single entry named "VPN" using the IKEv2
            // miniport. That entry name is the first argument passed to rasdial below.
            StringBuilder content = new StringBuilder();
            content.AppendLine("[VPN]");
            content.AppendLine("MEDIA=rastapi");
            content.AppendLine("Port=VPN2-0");
            content.AppendLine("Device=WAN Miniport (IKEv2)");
            content.AppendLine("DEVICE=vpn");

            if (!Globals.IsSelected)
            {
                content.AppendLine("PhoneNumber=" + Globals.FreeLocations[0].LocationIP);
            }
            else
            {
                content.AppendLine("PhoneNumber=" + Globals.SelectedLocation.LocationIP);
            }

            File.WriteAllText(DocumentPath + @"\VpnConnection.pbk", content.ToString());

            // The user name and password are quoted so that spaces, quotes and backslashes reach
            // rasdial as single arguments.
            string arguments = "\"VPN\" " + QuoteArgument(Globals.userName) + " " + QuoteArgument(Globals.userPassword) + " /phonebook:\"" + DocumentPath + "\\VpnConnection.pbk\"";
            RunCommand("rasdial", arguments);

            // A new timer is created on every connect attempt. The tick handler stops it either on
            // success or after VPN_CONNECT_LIMIT_TIME failed ticks.
            ConnectedCheckTimer = new DispatcherTimer(DispatcherPriority.Normal);
            ConnectedCheckTimer.Interval = TimeSpan.FromSeconds(Globals.VPNConnectCheckIntervalSec);
            ConnectedCheckTimer.Tick += new EventHandler(ConnectedCheckTimer_Tick);
            ConnectedCheckTimer.Start();
        }

        /// <summary>
        /// Quotes a value by the usual Windows argument-parsing rules. Backslashes are held back
        /// until the next character shows whether they precede a quote. Backslashes before a quote
        /// are doubled and one more is added to escape the quote. Trailing backslashes are doubled
        /// so they do not escape the closing quote. Other backslashes are kept as they are. For
        /// example, a\"b becomes "a\\\"b", and c:\dir\ becomes "c:\dir\\". A null or empty value
        /// becomes "", which keeps the argument in place.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
                return "\"\"";

            StringBuilder quoted = new StringBuilder("\"");
            int backslashes = 0;

            foreach (char c in value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }

                if (c == '"')
                {
                    quoted.Append('\\', backslashes * 2 + 1);
                    quoted.Append('"');
                }
                else
                {
                    quoted.Append('\\', backslashes);
                    quoted.Append(c);
                }

                backslashes = 0;
            }

            quoted.Append('\\', backslashes * 2);
            quoted.Append('"');
            return quoted.ToString();
        }

        static void CheckConnection()
        {
            // The scan runs on a worker task, so a tick's read of Globals.IsConnect can reflect
            // the result of a check started on an earlier tick.
            Task.Run(() =>
            {
                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();

                    foreach (NetworkInterface face in interfaces)
                    {
                        if (face.OperationalStatus == OperationalStatus.Up)
                        {
                            if (face.NetworkInterfaceType == NetworkInterfaceType.Ppp &&
                                face.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                            {
                                IPv4InterfaceStatistics statistics = face.GetIPv4Statistics();
                                // The flag is only ever set to true here. TryDisconnect is what
                                // clears it.
                                Globals.IsConnect = true;

                            }
                        }
                    }
                }
            });
        }
        internal void StartServerUseTimer()
        {
            timer = new DispatcherTimer();
            timer.Tick += new EventHandler(dispatcherTimerTick);
            // The display refreshes once per second. The actual time is taken from the stopwatch,
            // not from counting ticks.
            timer.Interval = new TimeSpan(0, 0, 0, 1, 0);
            stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();
            timer.Start();
        }

        private void dispatcherTimerTick(object sender, EventArgs e)
        {
            // The hours are the total hours, so 25 hours displays as 25 and not as 01.
            TimeSpan t = TimeSpan.FromMinutes(stopWatch.Elapsed.TotalMinutes);
            // For example, 90061 elapsed seconds gives 25 total hours plus ":01:01", which
            // displays as "25:01:01".
            TxtConnectedTime.Text = ((int)t.TotalHours).ToString("00") + t.ToString(@"\:mm\:ss");
        }

        private void ConnectedCheckTimer_Tick(object sender, EventArgs e)
        {
            count++;
            CheckConnection();

            // Success stops the polling, starts the session clock and stores the user name and
            // password for later use.
            if (Globals.IsConnect)
            {
                ConnectedCheckTimer.Stop();
                count = 0;

                StartServerUseTimer();

                txtConnectedAccount.Text = "Test";
                btnConnect.Visibility = Visibility.Hidden;
                btnDisconnect.Visibility = Visibility.Visible;
                imgConnecting.Visibility = Visibility.Hidden;

                txtConnectedAccount.Text = Globals.userName;
                txtSecureNotice.Text = "You're surfing safely now!";

                RegistryTools.SaveSetting(Globals.APP_NAME, "Username", Globals.userName);
                RegistryTools.SaveSecret(Globals.APP_NAME, "Userpassword", Globals.userPassword);
            }
            else
            {
                // The attempt gives up on the first tick after the limit. For example, with a
                // 2-second interval and a limit of 10, it gives up on the 11th tick, about 22
                // seconds in.
                if (count > Globals.VPN_CONNECT_LIMIT_TIME)
                {
                    ConnectedCheckTimer.Stop();
                    count = 0;

                    btnConnect.Visibility = Visibility.Visible;
                    btnDisconnect.Visibility = Visibility.Hidden;
                    imgConnecting.Visibility = Visibility.Hidden;

                    System.Windows.MessageBox.Show("Connection Time Out!", "Notice", MessageBoxButton.OK);
                }
            }
        }

        private void TryDisconnect(object sender, RoutedEventArgs e)
        {
            File.WriteAllText(DocumentPath + @"\VpnDisconnect.bat", "rasdial /d");

            RunCommand(DocumentPath + @"\VpnDisconnect.bat");
            // The session timer only exists once a connection has been confirmed, so this handler
            // relies on the disconnect button being shown only after that.
            timer.Stop();
            Globals.IsConnect = false;

            txtConnectedAccount.Text = "---";
            TxtConnectedTime.Text = "--:--:--";
            txtSecureNotice.Text = "Your connection is not secure";
            imgConnecting.Visibility = Visibility.Hidden;
            btnConnect.Visibility = Visibility.Visible;
            btnDisconnect.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// This performs the same disconnect as TryDisconnect but leaves the UI alone. App.OnExit
        /// calls it at shutdown.
        /// </summary>
        public void DisconnectVPN()
        {
            File.WriteAllText(DocumentPath + @"\VpnDisconnect.bat", "rasdial /d");

            RunCommand(DocumentPath + @"\VpnDisconnect.bat");
        }

        /// <summary>
        /// Starts the process hidden and returns at once, without waiting for it or reading its
        /// output, so callers cannot tell whether it succeeded.
        /// </summary>
        public static string RunCommand(string filename, string arguments = "")
        {
            var process = new System.Diagnostics.Process();

            process.StartInfo = new System.Diagnostics.ProcessStartInfo
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                FileName = filename,
                Arguments = arguments,
                RedirectStandardError = true,
                RedirectStandardOutput = true
            };

            process.Start();

            return "";
        }

        private void GoToServer(object sender, RoutedEventArgs e)
        {
            Globals.ServerWindow = new ServerWindow();
            Globals.ServerWindow.Top = this.Top;
            Globals.ServerWindow.Left = this.Left;
            Globals.ServerWindow.Show();
            this.Close();
        }

        private void ClickHideMenu(object sender, RoutedEventArgs e)
        {
            HideMenu();
        }

        private void ShowSideMenu(object sender, RoutedEventArgs e)
        {
            SideMenu.BeginAnimation(Grid.MarginProperty, new ThicknessAnimation()
            {
                To = new Thickness(0, 0, 0, 0),
                Duration = TimeSpan.FromSeconds(0.3),
            });

            // Both ShowSideMenu and HideMenu flip this flag rather than setting it, so it only
            // stays accurate if each open is followed by exactly one hide.
            isMenuOpen = !isMenuOpen;
            opacityView.Visibility = Visibility.Visible;
        }

        private void ShowChargeSite(object sender, RoutedEventArgs e)
        {
            HideMenu();

            Globals.PremiumWindow = new PremiumWindow();
            Globals.PremiumWindow.Top = this.Top;
            Globals.PremiumWindow.Left = this.Left;
            Globals.PremiumWindow.Show();
            this.Close();
        }

        private void TryLogout(object sender, RoutedEventArgs e)
        {
            HideMenu();
            // Clearing the saved token stops the new login window from signing in automatically.
            RegistryTools.SaveSetting(Globals.APP_NAME, "userToken", "");

            Globals.LoginWindow = new LoginWindow();
            Globals.LoginWindow.Top = this.Top;
            Globals.LoginWindow.Left = this.Left;
            Globals.LoginWindow.Show();
            this.Close();
        }


        private void HideMenu()
        {
            SideMenu.BeginAnimation(Grid.MarginProperty, new ThicknessAnimation()
            {
                To = new Thickness(-260, 0, 0, 0),
                Duration = TimeSpan.FromSeconds(0.3),
            });

            isMenuOpen = !isMenuOpen;
            opacityView.Visibility = Visibility.Collapsed;
        }
    }
}
