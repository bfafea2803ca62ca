/*
 * The answer to one call through HttpClient: the HTTP status (999 when no answer came at all, as
 * HttpClient sets it) and the body text. The checks name the answers the callers react to; where
 * one status carries several meanings the code field of the ResponseResult body, read the way
 * HttpClient reads it, tells them apart.
 */
using Newtonsoft.Json;
using Pelrovel.Business.Model;

namespace Pelrovel.Business
{
    public class Response
    {
        /// <summary>
        /// The code the server gives with 402 when the call needs a Pro account.
        /// </summary>
        private const string CodeNotPro = "not_pro";

        public int Status { get; set; }

        public string Body { get; set; }

        /// <summary>
        /// Wrong user name or password.
        /// </summary>
        public bool Unauthorized()
        {
            return Status == 401;
        }

        /// <summary>
        /// No answer came (time-out or no network).
        /// </summary>
        public bool Failed()
        {
            return Status == 999;
        }

        /// <summary>
        /// Pro accounts only: 402 with code not_pro.
        /// </summary>
        public bool NotPro()
        {
            return Status == 402 && Code() == CodeNotPro;
        }

        /// <summary>
        /// The account has not been paid for: every other 402 (the server gives code arrearage).
        /// </summary>
        public bool Arrearage()
        {
            return Status == 402 && Code() != CodeNotPro;
        }

        /// <summary>
        /// The server address does not lead to the sync service.
        /// </summary>
        public bool WrongService()
        {
            return Status == 404;
        }

        /// <summary>
        /// This client version is too old for the server.
        /// </summary>
        public bool LowVersion()
        {
            return Status == 426;
        }

        /// <summary>
        /// The server holds newer changes: download before uploading again.
        /// </summary>
        public bool IsConflict()
        {
            return Status == 409;
        }

        private string Code()
        {
            if (string.IsNullOrWhiteSpace(Body))
            {
                return null;
            }
            try
            {
                var result = JsonConvert.DeserializeObject<ResponseResult>(Body);
                return result != null ? result.code : null;
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
