/*
 * Checks that RegistryTools saves values under the app's key in HKCU\Software and reads them back,
 * returns the given default for names never saved, and stores secrets as bytes that do not hold
 * the plain text. GetSecret must also still read a plain string saved by SaveSetting. Each test
 * empties the app key first.
 */
using Microsoft.Win32;
using PeldeTor.Global;
using Xunit;

namespace VpnClient.Tests
{
    public class RegistryToolsTests
    {
        private const string AppName = "VpnClient.Tests";

        [Fact]
        public void SavedSettingsComeBackAndUnsavedOnesGiveTheDefault()
        {
            // Windows always has HKCU\Software; Mono's file-backed registry starts without it.
            Registry.CurrentUser.CreateSubKey("Software").Dispose();
            // With false, no exception is thrown when the key is missing, as on a first run.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\" + AppName, false);

            RegistryTools.SaveSetting(AppName, "userToken", "token-1");
            RegistryTools.SaveSetting(AppName, "userID", 42);

            Assert.Equal("token-1", (string)RegistryTools.GetSetting(AppName, "userToken", ""));
            // The int comes back as an int, not as text.
            Assert.Equal(42, (int)RegistryTools.GetSetting(AppName, "userID", ""));
            Assert.Equal("", RegistryTools.GetSetting(AppName, "IRAN", ""));
        }

        [Fact]
        public void PasswordsAreNotSavedAsPlainTextAndOldPlainOnesStillRead()
        {
            Registry.CurrentUser.CreateSubKey("Software").Dispose();
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\" + AppName, false);

            RegistryTools.SaveSecret(AppName, "userEmailPassword", "pass word");
            byte[] saved = Assert.IsType<byte[]>(RegistryTools.GetSetting(AppName, "userEmailPassword", ""));
            Assert.DoesNotContain("pass word", System.Text.Encoding.UTF8.GetString(saved));
            Assert.Equal("pass word", RegistryTools.GetSecret(AppName, "userEmailPassword"));

            // This overwrites the secret with a plain string, the way older saves stored it.
            RegistryTools.SaveSetting(AppName, "userEmailPassword", "old plain");
            Assert.Equal("old plain", RegistryTools.GetSecret(AppName, "userEmailPassword"));
        }
    }
}
