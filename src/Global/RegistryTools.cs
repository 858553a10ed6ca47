using Microsoft.Win32;
using System.Security.Cryptography;
using System.Text;

namespace PeldeTor.Global
{
    /// <summary>
    /// Reads and writes values under the current user's Software\&lt;app_name&gt; key. The key is
    /// created on first access.
    /// </summary>
    public class RegistryTools
    {
        public static void SaveSetting(string app_name, string name, object value)
        {
		   RegistryKey localMachine = Registry.CurrentUser;
		   using (RegistryKey key = localMachine.OpenSubKey("Software",true))
		   using (RegistryKey key1 = key.CreateSubKey(app_name))
			key1.SetValue(name, value);

	    }

        /// <summary>
        /// Reading also creates the key when it is absent. Returns default_value when the value
        /// does not exist.
        /// </summary>
        public static object GetSetting(string app_name, string name, object default_value)
        {
            RegistryKey localMachine = Registry.CurrentUser;
            using (RegistryKey key = localMachine.OpenSubKey("Software",true))
            using (RegistryKey key1 = key.CreateSubKey(app_name))
                return key1.GetValue(name, default_value);
        }

        /// <summary>
        /// Saves a password encrypted for the current Windows user, so that other users cannot read it.
        /// </summary>
        public static void SaveSecret(string app_name, string name, string value)
        {
            // Stored as a byte array, which is how GetSecret tells it apart from a plain string.
            SaveSetting(app_name, name, ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser));
        }

        /// <summary>
        /// Reads a password saved by SaveSecret. One saved as plain text by an older version is read as it is.
        /// </summary>
        public static string GetSecret(string app_name, string name)
        {
            object value = GetSetting(app_name, name, "");
            // An absent value yields the empty-string default. Data protected under a different
            // Windows user cannot be unprotected and throws here.
            return value is byte[] data ? Encoding.UTF8.GetString(ProtectedData.Unprotect(data, null, DataProtectionScope.CurrentUser)) : (string)value;
        }

        public static void DeleteSetting(string app_name, string name)
        {
            RegistryKey localMachine = Registry.CurrentUser;
            using (RegistryKey key = localMachine.OpenSubKey("Software",true))
            using (RegistryKey key1 = key.CreateSubKey(app_name))
            {
                // An absent value is ignored, so deleting the same name twice is harmless.
                try
                {
                    key1.DeleteValue(name);
                }
                catch
                {
                }
            }

        }

    }
}
