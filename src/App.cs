/*
 * Keeps the application to a single running instance through a named mutex, and tears down an
 * active VPN connection before the process exits.
 */
using System.Windows;
using PeldeTor.Global;

namespace PeldeTor
{
    public partial class App
    {
        private static System.Threading.Mutex instanceMutex;

        protected override void OnExit(ExitEventArgs e)
        {
            if (Globals.IsConnect)
            { 
                Globals.MainWindow.DisconnectVPN();
                // The disconnect only starts a process without waiting for it, so this pause gives
                // it a second before the process exits.
                System.Threading.Thread.Sleep(1000);
            }

            base.OnExit(e);
            Application.Current.Shutdown();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            bool createdNew;

            // A second instance finds the mutex already created, so its createdNew is false and it
            // shuts itself down.
            instanceMutex = new System.Threading.Mutex(true, Globals.APP_NAME, out createdNew);
            if (!createdNew)
            {
                Application.Current.Shutdown();
            }
        }
    }
}
