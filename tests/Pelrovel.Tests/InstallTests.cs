/*
 * Checks that SetInstallKey writes its argument as InstallKey under the current user's
 * SOFTWARE\Ralvinia key.
 */
using Microsoft.Win32;
using Xunit;

namespace Pelrovel.Tests
{
    public class InstallTests
    {
        [Fact]
        public void SetInstallKeyWritesTheKeyUnderRalvinia()
        {
            // A fresh GUID, so a value left by an earlier run can't pass.
            string key = System.Guid.NewGuid().ToString();
            Install.Program.SetInstallKey(key);
            using (var ralvinia = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Ralvinia"))
            {
                Assert.Equal(key, ralvinia.GetValue("InstallKey"));
            }
        }
    }
}
