/*
 * Maps a failed Response to a localized message: it asks the response's status checks in a fixed
 * order and returns the text App.Message gives for the key of the first check that matches.
 */
using Pelrovel.im;

namespace Pelrovel.Business.Util
{
    public class ResponseUtils
    {

        /// <summary>
        /// 网络请求的错误
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public static string getErrorMessage(Response response)
        {
            // Order matters when several checks hold, for example an unauthorized response reports
            // IncorrectUserName even if it also failed. Wrong service, conflict and anything
            // unmatched all give ConnectionFailed.
            if (response.Unauthorized())
            {
                return App.Message("IncorrectUserName");
            }
            else if (response.Failed())
            {
                return App.Message("TimeOut");
            }
            else if (response.NotPro())
            {
                return App.Message("ProUserOnly");
            }
            else if (response.Arrearage())
            {
                return App.Message("RenewRequired");
            }
            else if (response.WrongService())
            {
                return App.Message("ConnectionFailed");
            }
            else if (response.LowVersion())
            {
                return App.Message("NeedUpgrade");
            }
            else if (response.IsConflict())
            {
                return App.Message("ConnectionFailed");

            }

            return App.Message("ConnectionFailed");
        }
    }
}
