/*
 * Shows the server picker by copying the free and VIP locations from Globals into the main view
 * model's collections, and returns to a new MainWindow.
 */
using System.Windows;
using System.Windows.Input;
using PeldeTor.Global;

namespace PeldeTor.Views
{
    /// <summary>
    /// Interaction logic for ServerWindow.xaml
    /// </summary>
    public partial class ServerWindow : Window
    {
        public ServerWindow()
        {
            // Title joins APP_NAME and APP_VERSION directly; the trailing space in APP_NAME
            // separates them.
            Title = Globals.APP_NAME + Globals.APP_VERSION;

            this.InitializeComponent();

            // Each location is copied into a new LocationData that shares the original flag image.
            // The collections are appended to without being cleared first, and nothing is copied
            // while Globals.MainViewModel is null.
            for (int i = 0; i < Globals.FreeLocations.Count; i++)
            {
                if (Globals.MainViewModel != null)
                    Globals.MainViewModel.FreeServers.Add(new LocationData
                    {
                        LocationID = Globals.FreeLocations[i].LocationID,
                        LocationName = Globals.FreeLocations[i].LocationName,
                        LocationIP = Globals.FreeLocations[i].LocationIP,
                        FlagURL = Globals.FreeLocations[i].FlagURL,
                        ImageData = Globals.FreeLocations[i].ImageData
                    });
            }

            for (int i = 0; i < Globals.VIPLocations.Count; i++)
            {
                if (Globals.MainViewModel != null)
                    Globals.MainViewModel.VIPServers.Add(new LocationData
                    {
                        LocationID = Globals.VIPLocations[i].LocationID,
                        LocationName = Globals.VIPLocations[i].LocationName,
                        LocationIP = Globals.VIPLocations[i].LocationIP,
                        FlagURL = Globals.VIPLocations[i].FlagURL,
                        ImageData = Globals.VIPLocations[i].ImageData
                    });
            }
        }

        private void Border_MouseUp_1(object sender, MouseButtonEventArgs e)
        {
        }

        private void GoToMain(object sender, RoutedEventArgs e)
        {
            GoMain();
        }

        public void GoMain()
        {
            // The main window opens at this window's position and becomes Globals.MainWindow
            // before this window closes.
            Globals.MainWindow = new MainWindow
            {
                Top = this.Top,
                Left = this.Left
            };
            Globals.MainWindow.Show();
            this.Close();
        }
    }
}
