using Microsoft.Win32;

namespace PeldeTor.Global
{
    public class RegistryTools
    {
        public static void SaveSetting(string app_name, string name, object value)
        {
		   RegistryKey localMachine = Registry.CurrentUser;
		   RegistryKey key = localMachine.OpenSubKey("Software",true);
		   RegistryKey key1 = key.CreateSubKey(app_name);
			key1.SetValue(name, value);

	    }

        public static object GetSetting(string app_name, string name, object default_value)
        {
            RegistryKey localMachine = Registry.CurrentUser;
            RegistryKey key = localMachine.OpenSubKey("Software",true);
            RegistryKey key1 = key.CreateSubKey(app_name);
            return key1.GetValue(name, default_value);
        }

        public static void DeleteSetting(string app_name, string name)
        {
            RegistryKey localMachine = Registry.CurrentUser;
            RegistryKey key = localMachine.OpenSubKey("Software",true);
            RegistryKey key1 = key.CreateSubKey(app_name);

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
