/*
 * Runs the sign-in screen and decides which window follows it. On construction it reads saved
 * registry settings. It may stop at the "IRAN" setting or hand the country check to Communication.
 * With a stored token, it fills the fields and asks Communication to validate the token, showing
 * the spinner meanwhile. Manual sign-in also goes through Communication. The public methods here
 * (GoToMain, GoToPremium, ShowIncorrectPassword, CantUseApp) are the ways out of the loading
 * state: each one either hides the spinner or closes the window. Every switch publishes the new
 * window in Globals and opens it at this window's position.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PeldeTor.Global;
using PeldeTor.Views;

namespace PeldeTor.Login
{
    public partial class LoginWindow : Window
    {
        public LoginWindow()
        {
            InitializeComponent();
            Globals.LoginWindow = this;
            // MainWindow sets this flag back to true, and PremiumWindow.GoBack reads it to choose
            // where to return.
            Globals.IsLogin = false;

            this.Title = Globals.APP_NAME + Globals.APP_VERSION;

            string isIRAN = (string)RegistryTools.GetSetting(Globals.APP_NAME, "IRAN", "");

            // An empty setting means the country has not been decided yet, so the check is handed
            // off. A stored "YES" closes the window before anything else happens.
            if (isIRAN.Equals(""))
            {
                Communication.CheckCountry();
            }
            else
            {
                if (isIRAN.Equals("YES"))
                {
                    CantUseApp();
                }
            }

            string token = (string)RegistryTools.GetSetting(Globals.APP_NAME, "userToken", "");

            // A saved token triggers automatic sign-in. The spinner stays visible until one of the
            // public result methods below hides it or the window is closed.
            if (!token.Equals(""))
            {
                Spinner.Visibility = Visibility.Visible;

                Globals.userID = (int)RegistryTools.GetSetting(Globals.APP_NAME, "userID", "");
                Globals.userToken = token;
                Globals.userEmail = (string)RegistryTools.GetSetting(Globals.APP_NAME, "userEmail", "");               
                Globals.userEmailPassword = RegistryTools.GetSecret(Globals.APP_NAME, "userEmailPassword");

                txtUserName.Text = Globals.userEmail;
                txtPassword.Text = Globals.userEmailPassword;

                Communication.CheckToken(Globals.userID + "", token);
            }


            // In test mode, fixed credentials overwrite whatever was restored above.
            if (Globals.IsTest)
            {
                txtUserName.Text = "test.user@mail.example";
                txtPassword.Text = "TEST_PASSWORD";
            }
        }

        private void TryLogin(object sender, RoutedEventArgs e)
        {
            Login();
        }

        private void Login()
        {
            // The fields are validated in order, so only the first missing one is reported.
            if (txtUserName.Text.Equals(""))
            {
                ShowErrorStatus("Input your email.");
            }
            else
            if (txtPassword.Text.Equals(""))
            {
                ShowErrorStatus("Input your password.");            
            }
            else
            {
                Spinner.Visibility = Visibility.Visible;
                Communication.TryLogin(txtUserName.Text, txtPassword.Text);
            }
        }

        public void CantUseApp()
        {
            // Persisting "YES" makes later launches close at once in the constructor, without
            // asking again.
            RegistryTools.SaveSetting(Globals.APP_NAME, "IRAN", "YES");
            Close();
        }

        public void ShowIncorrectPassword()
        {
            this.StopLoading();
            this.ShowErrorStatus("Email or password incorrect.");
        }

        public void ShowErrorStatus(string text)
        {
            txtErrorStatus.Text = text;
            viewIncorrect.Visibility = Visibility.Visible;

            // The delay runs on a worker thread so the UI stays responsive. Hiding the panel must
            // go back through the Dispatcher because only the UI thread may touch controls.
            Task.Run(() =>
            {
                System.Threading.Thread.Sleep(1500);
                this.Dispatcher.Invoke(() =>
                {
                    viewIncorrect.Visibility = Visibility.Hidden;
                });
            });
        }

        public void GoToPremium()
        {
            this.StopLoading();

            Globals.PremiumWindow = new PremiumWindow();
            Globals.PremiumWindow.Top = this.Top;
            Globals.PremiumWindow.Left = this.Left;
            Globals.PremiumWindow.Show();
            // The sign-in window is hidden here rather than closed. GoToMain and GoToRegister
            // close it instead.
            this.Hide();
        }

        public void StopLoading()
        {
            Spinner.Visibility = Visibility.Hidden;
        }

        public void GoToMain()
        {
            this.StopLoading();

            Globals.MainWindow = new MainWindow();
            Globals.MainWindow.Top = this.Top;
            Globals.MainWindow.Left = this.Left;
            Globals.MainWindow.Show();
            this.Close();
        }

        private void GoToRegister(object sender, RoutedEventArgs e)
        {
            Globals.RegisterWindow = new RegisterWindow();
            Globals.RegisterWindow.Top = this.Top;
            Globals.RegisterWindow.Left = this.Left;
            Globals.RegisterWindow.Show();
            this.Close();
        }

        private void GoToForgotPassword(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://provider.example/client-area/show-forget-password/"));
        }

        private void Password_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Pressing Enter in the password box submits the form, just like the button does.
            if (e.Key == Key.Return)
                Login();
        }
    }
}
