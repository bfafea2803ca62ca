/*
 * Fetches avatars for the signed-in user and for each contact from Api as base64 text and decodes
 * each into a System.Drawing image. Each image is written to a TEMP folder under the application's
 * base directory, named after the user id with an .ico extension. SaveImage never overwrites an
 * existing file, so later downloads of the same user leave the first saved picture in place. Each
 * method reports success as a bool rather than throwing.
 */
using System;
using System.Windows;
using System.IO;
using System.Windows.Controls;
using Pelrovel.Business;
using Pelrovel.DataAccess;

using NLog;
namespace Pelrovel.im.ViewModel.ViewModelHelper
{
    public class AvatarHelper
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Both downloads always run, with no short-circuit, and the result is true only when both
        /// report success.
        /// </summary>
        public bool DownLoadAllAvatar()
        {
            var result_user = DownloadUserAvatar();
            var result_contacts = DownloadContactAvatar();
            if (result_user)
            {
                return result_contacts;
            }
            return false;
        }

        /// <summary>
        /// Returns true when there is no cached user, because there is nothing to fetch. It returns
        /// false on an empty response body or invalid base64, and on any other error, which is
        /// logged with the username.
        /// </summary>
        public bool DownloadUserAvatar()
        {
            var userInfo = MainViewModel.PelrovelCache.UserInfo;
            if (userInfo != null)
            {
                try
                {
                    var response = Api.GetApi().GetAvatarByUserID(userInfo.UserId);
                    if (string.IsNullOrWhiteSpace(response.Body))
                    {
                        return false;
                    }
                    var buf = Convert.FromBase64String(response.Body);
                    using (var ms = new MemoryStream(buf))
                    using (System.Drawing.Image img = System.Drawing.Image.FromStream(ms))
                    {
                        // get full path of exe file
                        SaveImage(img,userInfo.UserId);
                    }

                }
                catch (FormatException)
                {
                    return false;
                }
                catch (Exception ex)
                {
                    logger.Error(string.Format("Get the user {0} 's avatar error:{1}", userInfo.Username, ex.ToString()));
                    return false;
                }

            }
            return true;
        }

        /// <summary>
        /// A bad or empty avatar for one contact is skipped and the loop moves on. An exception
        /// from GetContacts, or from the Api call itself (which sits outside the inner try), ends
        /// the whole loop and returns false.
        /// </summary>
        public bool DownloadContactAvatar()
        {
            try
            {
                var contacts = Service.GetContacts();
                foreach (var trustEntity in contacts)
                {
                    var response = Api.GetApi().GetAvatarByUserID(trustEntity.UserID);
                    try
                    {
                        if (string.IsNullOrWhiteSpace(response.Body))
                        {
                            continue;
                        }
                        var buf = Convert.FromBase64String(response.Body);
                        using (var ms = new MemoryStream(buf))
                        using (System.Drawing.Image img = System.Drawing.Image.FromStream(ms))
                        {
                            // get full path of exe file
                            SaveImage(img, trustEntity.UserID);
                        }
                    }
                    catch (FormatException)
                    {
                        continue;
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
             
            return true;
        }

        public bool UpdateUserAvatar(string data64)
        {
            return true;
        }

        /// <summary>
        /// The folder is created on first use. The file name comes straight from the id passed in,
        /// and an existing file with that name is kept as is.
        /// </summary>
        private void SaveImage(System.Drawing.Image image, string imageName)
        {
            var rootPath = System.AppDomain.CurrentDomain.BaseDirectory;
            rootPath += "TEMP\\";

            if (!Directory.Exists(rootPath))
            {
                Directory.CreateDirectory(rootPath);
            }
            var iconPath = rootPath + imageName + ".ico";
            if (!File.Exists(iconPath))
            {
                image.Save(rootPath + imageName + ".ico");
            }
        }
    }
}
