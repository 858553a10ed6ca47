/*
 * Talks to the account and server-list web API and to a country lookup, and drives the login
 * screen from the answers. Login, register and token checks all lead to GetActiveAccount, which
 * loads service credentials and then calls GetAllLocation; that fills the free, VIP and private
 * location lists and opens the main window. Every request goes through CallGETWebAPI or
 * CallPOSTWebAPI, which return either the body or a text carrying _Exception_Prefix, and callers
 * test for that prefix before parsing JSON. Results land in Globals and the registry, while
 * failures stop the login spinner and show a message box.
 */
using PeldeTor.Global;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace PeldeTor.Global
{

    public class Communication
    {

        /// <summary>
        /// Marks error strings from the two request helpers; callers treat any response containing
        /// this text anywhere as failed and skip parsing it.
        /// </summary>
        public const string _Exception_Prefix = "exception:";

        public const string _CHECK_COUNTRY_URL = "http://ip-api.com/json/";
        public const string _GET_SERVER_URL = "https://api.example/api/list-all-servers/YOUR_API_KEY";

        public const string _POST_LOGIN_URL = "https://api.example/api/login?email=";
        public const string _POST_REGISTER_URL = "https://api.example/api/register?udid=desktopapp&firstname=";
        public const string _POST_CHECK_TOKEN_URL = "https://api.example/api/login/check?token=";
        public const string _POST_EXPIRE_TOKEN_URL = "https://api.example/api/token/expire?token=";
        public const string _POST_ACTIVE_ACCOUNT_URL = "https://api.example/api/user/accounts/active?token=";

        /// <summary>
        /// Registers the newest instance as Globals.Communication; every request method is static,
        /// so the instance matters only for LocationsList.
        /// </summary>
        public Communication()
        {
            Globals.Communication = this;
        }

        #region Web System
        /// <summary>
        /// Appends parameter to the address unescaped and returns the body as text. A failed
        /// request returns an error string such as "exception:CONNECTION_STATUS_SERVER_ERROR",
        /// after logging the address and parameter. A malformed address returns the ADDRESS_ERROR
        /// form.
        /// </summary>
        public static async Task<string> CallGETWebAPI(string apiUriString, string parameter = "")
        {
            string response;
            try
            {
                Uri apiUri = new Uri(apiUriString + parameter);

                WebRequest request = WebRequest.Create(apiUri);
                WebResponse webResponse = await request.GetResponseAsync();

                using (System.IO.StreamReader streamReader = new System.IO.StreamReader(webResponse.GetResponseStream()))
                {
                    response = streamReader.ReadToEnd();
                }
            }
            catch (UriFormatException)
            {
                response = string.Format("{0}{1}", Communication._Exception_Prefix, "CONNECTION_STATUS_ADDRESS_ERROR");
            }
            catch (WebException)
            {
                response = string.Format("{0}{1}", Communication._Exception_Prefix, "CONNECTION_STATUS_SERVER_ERROR");
                Console.WriteLine(apiUriString + "    " + parameter);
            }

            if (response == null)
                response = string.Format("{0}{1}", Communication._Exception_Prefix, "CONNECTION_STATUS_ERROR");


            return response;
        }

        /// <summary>
        /// Posts to an address whose query string carries all the arguments; the form body holds a
        /// single empty pair. Errors map to the same prefixed strings as CallGETWebAPI, while other
        /// exception types, such as the HttpRequestException that HttpClient throws, reach the
        /// caller.
        /// </summary>
        public static async Task<string> CallPOSTWebAPI(string apiUriString)
        {
            string response;
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    var values = new Dictionary<string, string>() { { "", "" } };
                    var content = new FormUrlEncodedContent(values);

                    using (var httpResponse = await client.PostAsync(apiUriString, content))
                        response = await httpResponse.Content.ReadAsStringAsync();
                }
            }
            catch (UriFormatException)
            {
                response = string.Format("{0}{1}", Communication._Exception_Prefix, "CONNECTION_STATUS_ADDRESS_ERROR");
            }
            catch (WebException)
            {
                response = string.Format("{0}{1}", Communication._Exception_Prefix, "CONNECTION_STATUS_SERVER_ERROR");
                // Only the part before '?' is logged, so tokens, emails and passwords in the query
                // string stay out of the console.
                Console.WriteLine(apiUriString.Split('?')[0]);
            }

            if (response == null)
                response = string.Format("{0}{1}", Communication._Exception_Prefix, "CONNECTION_STATUS_ERROR");

            return response;
        }
        #endregion

        #region Login & Register
        /// <summary>
        /// Signs in with email and password. The server marks a failed login by including a
        /// "success" key, so a reply without one is taken as a success and must hold a "token"
        /// object with user_id and token. As async void it cannot be awaited, so it handles every
        /// failure itself.
        /// </summary>
        public static async void TryLogin(string email, string password)
        {
            try
            {
                string responseString;
                // Both values are escaped so that characters such as '&' or '+' in a password
                // cannot split or alter the query; null is sent as empty.
                using (var task = Task.Run(() => CallPOSTWebAPI(Communication._POST_LOGIN_URL + Uri.EscapeDataString(email ?? "") + "&password=" + Uri.EscapeDataString(password ?? ""))))
                {
                    responseString = await task;
                }

                // When the request helper returned an error string, the method ends without
                // updating any window.
                if (!responseString.Contains(_Exception_Prefix))
                {
                    dynamic response = Newtonsoft.Json.Linq.JObject.Parse(responseString);

                    if (response["success"] == null)
                    {
                        dynamic tokenObj = response["token"].ToObject<Newtonsoft.Json.Linq.JObject>();

                        Globals.userEmail = email;
                        Globals.userEmailPassword = password;
                        Globals.userID = tokenObj["user_id"].ToObject<int>();
                        Globals.userToken = tokenObj["token"].ToObject<string>();

                        // Persists the session under the app's registry key; only the password
                        // goes through SaveSecret, and the other values are stored as they are.
                        RegistryTools.SaveSetting(Globals.APP_NAME, "userID", Globals.userID);
                        RegistryTools.SaveSetting(Globals.APP_NAME, "userEmail", Globals.userEmail);
                        RegistryTools.SaveSecret(Globals.APP_NAME, "userEmailPassword", Globals.userEmailPassword);
                        RegistryTools.SaveSetting(Globals.APP_NAME, "userToken", Globals.userToken);

                        // Continues the chain: fetching the active account leads on to the server
                        // list and the main window.
                        GetActiveAccount(Globals.userID + "", Globals.userToken);

                    }
                    else
                    {
                        Globals.LoginWindow.ShowIncorrectPassword();
                    }
                }

            }
            catch (Newtonsoft.Json.JsonReaderException e)
            {
                // Parse failures and any other exception both stop the login spinner and show the
                // message, so the user can try again.
                Globals.LoginWindow.StopLoading();
                System.Console.WriteLine(e.Message);
                MessageBox.Show(e.Message);

            }
            catch (Exception e)
            {
                Globals.LoginWindow.StopLoading();
                System.Console.WriteLine(e.Message);
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Creates an account. A top-level "user_id" key marks success, and the token sits beside
        /// it rather than in a nested object as in a login reply. Any other reply is reported as an
        /// existing email.
        /// </summary>
        public static async void TryRegister(string name, string email, string password)
        {
            try
            {
                string responseString;
                // The password is sent under the name "password2"; each value is escaped as in
                // TryLogin.
                using (var task = Task.Run(() => CallPOSTWebAPI(Communication._POST_REGISTER_URL + Uri.EscapeDataString(name ?? "") + "&email=" + Uri.EscapeDataString(email ?? "") + "&password2=" + Uri.EscapeDataString(password ?? ""))))
                {
                    responseString = await task;
                }

                if (!responseString.Contains(_Exception_Prefix))
                {
                    dynamic response = Newtonsoft.Json.Linq.JObject.Parse(responseString);

                    if (response["user_id"] != null)
                    {
                        Globals.userEmail = email;
                        Globals.userEmailPassword = password;
                        Globals.userID = response["user_id"].ToObject<int>();
                        Globals.userToken = response["token"].ToObject<string>();

                        RegistryTools.SaveSetting(Globals.APP_NAME, "userID", Globals.userID);
                        RegistryTools.SaveSetting(Globals.APP_NAME, "userEmail", Globals.userEmail);
                        RegistryTools.SaveSecret(Globals.APP_NAME, "userEmailPassword", Globals.userEmailPassword);
                        RegistryTools.SaveSetting(Globals.APP_NAME, "userToken", Globals.userToken);

                        GetActiveAccount(Globals.userID + "", Globals.userToken);
                    }
                    else
                    {
                        // RegisterWindow showed the spinner before this call, so every failure
                        // path here must hide it again.
                        Globals.RegisterWindow.Spinner.Visibility = Visibility.Hidden;
                        Globals.RegisterWindow.ShowErrorStatus("A user already exists with this email.");
                    }
                }


            }
            catch (Newtonsoft.Json.JsonReaderException e)
            {
                Globals.RegisterWindow.Spinner.Visibility = Visibility.Hidden;
                System.Console.WriteLine(e.Message);
                MessageBox.Show(e.Message);

            }
            catch (Exception e)
            {
                Globals.RegisterWindow.Spinner.Visibility = Visibility.Hidden;
                System.Console.WriteLine(e.Message);
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Checks a stored token: a true "success" goes straight to GetActiveAccount, while false
        /// falls back to TryLogin with the email and password held in Globals. A reply without
        /// "success" throws inside the try and ends in the message box.
        /// </summary>
        public static async void CheckToken(string userId, string token)
        {
            try
            {
                string responseString;
                // The token and user id are appended unescaped, so they must already be URL-safe.
                using (var task = Task.Run(() => CallPOSTWebAPI(Communication._POST_CHECK_TOKEN_URL + token + "&user_id=" + userId)))
                {
                    responseString = await task;
                }

                if (!responseString.Contains(_Exception_Prefix))
                {
                    dynamic response = Newtonsoft.Json.Linq.JObject.Parse(responseString);
                    bool status = response["success"].ToObject<bool>();

                    if (status)
                    {
                        GetActiveAccount(userId, token);
                    }
                    else
                    {
                        TryLogin(Globals.userEmail, Globals.userEmailPassword);
                    }

                }

            }
            catch (Newtonsoft.Json.JsonReaderException e)
            {
                Globals.LoginWindow.StopLoading();
                System.Console.WriteLine(e.Message);
                MessageBox.Show(e.Message);

            }
            catch (Exception e)
            {
                Globals.LoginWindow.StopLoading();
                System.Console.WriteLine(e.Message);
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Loads the user's service account and has three outcomes. A "success" key means rejection
        /// and shows the incorrect-password view. Otherwise a "message" key opens the premium
        /// screen. Otherwise "list_services" must hold a username and password, which become
        /// Globals.userName and userPassword before the server list is fetched.
        /// </summary>
        public static async void GetActiveAccount(string userId, string token)
        {
            try
            {
                string responseString;
                using (var task = Task.Run(() => CallPOSTWebAPI(Communication._POST_ACTIVE_ACCOUNT_URL + token + "&user_id=" + userId)))
                {
                    responseString = await task;
                }

                if (!responseString.Contains(_Exception_Prefix))
                {
                    dynamic response = Newtonsoft.Json.Linq.JObject.Parse(responseString);

                    if (response["success"] == null)
                    {
                        if (response["message"] != null)
                        {
                            Globals.LoginWindow.GoToPremium();
                        }
                        else
                        {
                            dynamic servicesObj = response["list_services"].ToObject<Newtonsoft.Json.Linq.JObject>();

                            Globals.userName = servicesObj["username"].ToObject<string>();
                            Globals.userPassword = servicesObj["password"].ToObject<string>();

                            GetAllLocation();
                        }
                    }
                    else
                    {
                        Globals.LoginWindow.ShowIncorrectPassword();
                    }
                }

            }
            catch (Newtonsoft.Json.JsonReaderException e)
            {
                Globals.LoginWindow.StopLoading();
                System.Console.WriteLine(e.Message);
                MessageBox.Show(e.Message);

            }
            catch (Exception e)
            {
                Globals.LoginWindow.StopLoading();
                System.Console.WriteLine(e.Message);
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Asks a geolocation service for the caller's country and calls LoginWindow.CantUseApp
        /// when it reports Iran by name or by the code "IR". A status other than "success", or an
        /// error string, leaves the window as it is.
        /// </summary>
        public static async void CheckCountry()
        {
            try
            {
                string responseString;
                using (var task = Task.Run(() => CallGETWebAPI(Communication._CHECK_COUNTRY_URL)))
                {
                    responseString = await task;
                }

                if (!responseString.Contains(_Exception_Prefix))
                {
                    dynamic response = Newtonsoft.Json.Linq.JObject.Parse(responseString);
                    // All three fields are read before status is checked, so a reply that lacks
                    // country or countryCode throws into the catch even when status is not
                    // "success".
                    string status = response["status"].ToObject<string>();
                    string country = response["country"].ToObject<string>();
                    string countryCode = response["countryCode"].ToObject<string>();

                    if (status.Equals("success"))
                    {
                        if (country.Equals("Iran") || countryCode.Equals("IR"))
                        {
                            Globals.LoginWindow.CantUseApp();
                        }

                    }
                }

            }
            catch (Newtonsoft.Json.JsonReaderException e)
            {
                Globals.LoginWindow.StopLoading();
                System.Console.WriteLine(e.Message);
                MessageBox.Show(e.Message);

            }
            catch (Exception e)
            {
                Globals.LoginWindow.StopLoading();
                System.Console.WriteLine(e.Message);
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Rebuilds the location lists from the server list and then opens the main window. The
        /// three lists are cleared synchronously, before any await, so a failed or rejected request
        /// leaves them empty rather than stale.
        /// </summary>
        public static async void GetAllLocation()
        {
            Globals.FreeLocations.Clear();
            Globals.VIPLocations.Clear();
            Locations.Clear();

            try
            {
                string responseString;
                using (var task = Task.Run(() => CallGETWebAPI(Communication._GET_SERVER_URL)))
                {
                    responseString = await task;
                }

                if (!responseString.Contains(_Exception_Prefix))
                {
                    dynamic response = Newtonsoft.Json.Linq.JObject.Parse(responseString);
                    string status = response["status"].ToObject<string>();

                    // Status is compared as text, case-sensitively, with "true"; any other value
                    // skips both the loop and GoToMain.
                    if (status.Equals("true"))
                    {
                        dynamic serverArr = response["servers"].ToObject<Newtonsoft.Json.Linq.JArray>();


						foreach(dynamic datum in serverArr)
						{
                            // Each entry is parsed again from its text to get a JObject. A missing
                            // field in any entry throws and ends the loop, leaving the lists
                            // filled only up to that entry.
                            dynamic parsedData = Newtonsoft.Json.Linq.JObject.Parse(datum.ToString());

                            int id = parsedData["id"].ToObject<int>();
                            string name = parsedData["name"].ToObject<string>();
                            string type = parsedData["type"].ToObject<string>();
                            string ip = parsedData["ip"].ToObject<string>();
                            dynamic countryObj = parsedData["country"].ToObject<Newtonsoft.Json.Linq.JObject>();
                            string countryFlag = countryObj["flag"].ToObject<string>();


							// The flag image is loaded from its address here, and the same
							// LocationData goes into the private list and into one of the two
							// shared lists. For example, type "free" adds it to FreeLocations,
							// while "vip" or any other value adds it to VIPLocations.
							var data = new LocationData()
							{
								LocationID = id,
								LocationName = name,
								LocationIP = ip,
								FlagURL = countryFlag,
                                ImageData = new BitmapImage(new Uri(countryFlag))
							};

                            Locations.Add(data);

                            if (type.Equals("free"))
                            {
                                Globals.FreeLocations.Add(data);
                            }
                            else
                            {
                                Globals.VIPLocations.Add(data);
                            }
						}

                        // Reached only after every entry has parsed; no other line in this class
                        // opens the main window.
                        Globals.LoginWindow.GoToMain();
                    }



                }
            }
            catch (Newtonsoft.Json.JsonReaderException e)
            {
                Globals.LoginWindow.StopLoading();
                System.Console.WriteLine(e.Message);
                MessageBox.Show(e.Message);

            }
            catch (Exception e)
            {
                Globals.LoginWindow.StopLoading();
                System.Console.WriteLine(e.Message);
                MessageBox.Show(e.Message);
            }
        }

        #endregion

        /// <summary>
        /// Holds every loaded location whatever its type; GetFlag searches it and LocationsList
        /// exposes it read-only through an instance.
        /// </summary>
        private static readonly List<LocationData> Locations = new List<LocationData>();

        public IReadOnlyList<LocationData> LocationsList { get => Locations; }
        /// <summary>
        /// Returns a copy of the image of the first location, in load order, whose FlagURL matches
        /// exactly, or null when none matches; cloning gives each caller its own image object
        /// instead of the shared one.
        /// </summary>
        public static BitmapImage GetFlag(string flagURL)
        {
            foreach (var location in Locations)
            {
                if (location.FlagURL == flagURL) return location.ImageData.Clone();
            }
            return null;
        }
    }
}
