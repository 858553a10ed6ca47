/*
 * Collects a name, email and password for a new account, checks them locally, then hands off to
 * Communication.TryRegister, which hides the spinner and calls ShowErrorStatus on failure.
 */
using System.Windows;
using PeldeTor.Global;

namespace PeldeTor.Views
{
    /// <summary>
    /// Interaction logic for RegisterWindow.xaml
    /// </summary>
    public partial class RegisterWindow : Window
    {
        public RegisterWindow()
        {
            this.InitializeComponent();

            Title = Globals.APP_NAME + Globals.APP_VERSION;
        }

        private void GoToLogin(object sender, RoutedEventArgs e)
        {
            // The new login window takes this window's position and replaces the global reference,
            // and it is shown before this window closes.
            Globals.LoginWindow = new Login.LoginWindow
            {
                Top = this.Top,
                Left = this.Left
            };
            Globals.LoginWindow.Show();
            this.Close();
        }

        private void TryRegister(object sender, RoutedEventArgs e)
        {
            // Checks run in order and only the first that fails is reported; for example, an empty
            // name is reported even when the passwords also differ.
            if (this.txtName.Text.Equals(""))
            {
                ShowErrorStatus("Please input name.");
            }
            else if (this.txtEmail.Text.Equals(""))
            {
                ShowErrorStatus("Please input email.");
            }
            else if (this.txtPassword.Text.Equals("") || this.txtConfirmPassword.Text.Equals(""))
            {
                ShowErrorStatus("Please input password.");
            }
            else if(!this.txtPassword.Text.Equals(this.txtConfirmPassword.Text))
            {
                ShowErrorStatus("Password don't match.");
            }
            else
            {
                this.Spinner.Visibility = Visibility.Visible;
                Communication.TryRegister(this.txtName.Text, this.txtEmail.Text, this.txtPassword.Text);

            }
        }

        public void ShowErrorStatus(string text)
        {
            this.txtErrorStatus.Text = text;
            this.viewIncorrect.Visibility = Visibility.Visible;
            // Hides the banner after 1.5 seconds from a worker thread, going back through the
            // Dispatcher to touch the UI. Each call starts its own timer, so rapid calls can hide
            // a newer message early.
            System.Threading.Tasks.Task.Run(() =>
            {
                System.Threading.Thread.Sleep(1500);

                this.Dispatcher.Invoke(() => this.viewIncorrect.Visibility = Visibility.Hidden);
            });
        }
    }
}
