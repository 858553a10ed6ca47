/*
 * Shows the premium purchase screen. It clears the saved login token when created, so a later
 * login window will not sign in automatically. The back action returns to the main window when
 * Globals.IsLogin is set, and otherwise to a new login window, opening either one at this window's
 * position.
 */
using System.Windows;
using PeldeTor.Global;
using PeldeTor.Login;

namespace PeldeTor.Views
{
    public partial class PremiumWindow : Window
    {
        public PremiumWindow()
        {
            InitializeComponent();
            Title = Globals.APP_NAME + Globals.APP_VERSION;

            RegistryTools.SaveSetting(Globals.APP_NAME, "userToken", "");
        }

        private void GoBack(object sender, RoutedEventArgs e)
        {
            // MainWindow sets IsLogin to true and LoginWindow sets it to false, so this follows
            // whichever of the two was created most recently.
            if (Globals.IsLogin)
            {
                Globals.MainWindow = new MainWindow();
                Globals.MainWindow.Top = this.Top;
                Globals.MainWindow.Left = this.Left;
                Globals.MainWindow.Show();
                Close();
            }
            else
            {
                Globals.LoginWindow = new LoginWindow();
                Globals.LoginWindow.Top = this.Top;
                Globals.LoginWindow.Left = this.Left;
                Globals.LoginWindow.Show();
                Close();
            }
        }

        private void GoToSite(object sender, RoutedEventArgs e)
        {
            // Opens the purchase page through the shell, which normally uses the default browser.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://provider.example/buy-vpn/"));
        }
    }
}
