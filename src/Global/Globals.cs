using PeldeTor.Views;
using System.Collections.Generic;

namespace PeldeTor.Global
{
    /// <summary>
    /// Process-wide state shared by the windows and Communication. Nothing here is synchronised,
    /// and Communication's async methods write the user fields.
    /// </summary>
    public static class Globals
    {
        public const int VPN_CONNECT_LIMIT_TIME = 20;

        public static bool IsTest = false;

        public static string APP_VERSION = "1.0.4";
        /// <summary>
        /// The trailing space separates the name from APP_VERSION in window titles, e.g. "VPN Surf
        /// 1.0.4". This string is also the registry subkey name, so changing it moves where
        /// settings are stored.
        /// </summary>
        public static string APP_NAME = "VPN Surf ";
        public static int userID { get; set; }
        public static string userToken { get; set; }
        public static string userEmail { get; set; }
        /// <summary>
        /// The account password. userPassword below is a different value, taken from the
        /// active-account reply.
        /// </summary>
        public static string userEmailPassword { get; set; }

        public static string userName { get; set; }
        public static string userPassword { get; set; }

        public static bool IsConnect { get; set; }
        public static bool IsLogin = false;


        /// <summary>
        /// Determines if we are currently in the middle of connecting.
        /// </summary>
        public static bool IsConnecting { get; set; }

        /// <summary>
        /// Represents the interval we use when we wait for VPN to connect.
        /// </summary>
        public static long VPNConnectCheckIntervalSec = 1; // 1 second for now

        /// <summary>
        /// Login window reference
        /// </summary>
        public static Login.LoginWindow LoginWindow { get; internal set; }

        /// <summary>
        /// Main window reference
        /// </summary>
        public static MainWindow MainWindow { get; internal set; }

        /// <summary>
        /// Register window reference
        /// </summary>
        public static RegisterWindow RegisterWindow { get; internal set; }

        /// <summary>
        /// Home window view model
        /// </summary>
        public static ViewModels.MainViewModel MainViewModel { get; set; }

        /// <summary>
        /// Global instance of communication object
        /// </summary>
        public static Communication Communication { get; set; }

        /// <summary>
        /// Server window reference
        /// </summary>
        public static ServerWindow ServerWindow { get; internal set; }

        public static PremiumWindow PremiumWindow { get; set; }
        public static bool IsSelected = false;

        /// <summary>
        /// Filled by GetAllLocation, which clears them first. ServerWindow copies from them when it
        /// is constructed.
        /// </summary>
        public static List<LocationData> FreeLocations = new List<LocationData>();
        public static List<LocationData> VIPLocations = new List<LocationData>();

        /// <summary>
        /// Starts as an empty object rather than null, so its properties can be read before a
        /// server is chosen. Until then they are null or 0.
        /// </summary>
        public static LocationData SelectedLocation = new LocationData();
    }
    /// <summary>
    /// One server entry. ImageData holds the image loaded from FlagURL.
    /// </summary>
    public class LocationData
    {
        public int LocationID { get; set; }
        public string LocationName { get; set; }
        public string LocationIP { get; set; }
        public string FlagURL { get; set; }
        public System.Windows.Media.Imaging.BitmapImage ImageData { get; set; }
    }
}
