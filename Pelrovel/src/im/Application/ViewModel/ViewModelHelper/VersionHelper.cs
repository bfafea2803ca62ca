/*
 * Compares the version reported by the service with the running assembly's version and returns
 * whether an update is available, saving the reported download URL in the registry along the way.
 * A null response, a blank URL or a blank version string yields false.
 */
using System;
using System.Reflection;

namespace Pelrovel.im.Application.ViewModel.ViewModelHelper
{
    public class VersionHelper
    {

        public static bool CheckVersion()
        {
            Pelrovel.Business.Model.CheckVersion version = Pelrovel.Business.Api.GetVersion();
            if (version != null)
            {
                string DownloadURL = version.download_url;
                string VersionNums = version.version;
                if (String.IsNullOrWhiteSpace(DownloadURL) || String.IsNullOrWhiteSpace(VersionNums))
                {
                    return false;
                }
                else
                {
                    if (Pelrovel.Business.Util.RegistryUtils.GetUpgradeVersion() == null)
                    {
                        Pelrovel.Business.Util.RegistryUtils.SetDownloadURL(DownloadURL);
                    }
                    else
                    {
                        // The URL is written again only when the stored value differs from the
                        // trimmed URL.
                        if (!Pelrovel.Business.Util.RegistryUtils.GetUpgradeVersion().Equals(DownloadURL.Trim()))
                        {
                            Pelrovel.Business.Util.RegistryUtils.SetDownloadURL(DownloadURL);
                        }
                    }
                    // A version string that Version cannot parse throws here instead of returning
                    // false.
                    Version NewUpdateVersion = new Version(VersionNums);
                    if (GetCurrentSoftVersion() < NewUpdateVersion)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static Version GetCurrentSoftVersion()
        {
            // Reads the version from the assembly file on disk at the executing assembly's
            // location.
            Assembly temporaryAssembly = Assembly.LoadFile(Assembly.GetExecutingAssembly().Location);
            AssemblyName temporaryAssemblyName = temporaryAssembly.GetName();
            return temporaryAssemblyName.Version;
        }
    }
}
