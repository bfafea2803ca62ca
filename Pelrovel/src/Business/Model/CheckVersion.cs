/*
 * The server's answer to the version check: the newest client version and where to download it.
 */
namespace Pelrovel.Business.Model
{
    public class CheckVersion
    {
        /// <summary>
        /// Newest client version, for example 4.1.33
        /// </summary>
        public string version { get; set; }

        public string download_url { get; set; }
    }
}
