/*
 * Sends JSON requests with Basic authentication to a server base address read from the registry,
 * optionally through a proxy built from registry settings, and wraps each reply as a Response
 * holding a status and a body. The protected constructor loads the user agent, the base address
 * and the proxy, and the public constructors chain to it before setting the version and
 * credentials. Get, Post and Put build a request through CreateHttpRequest and hand it to
 * HandleRequest, which records the sync outcome in the registry. Avatar downloads take a separate
 * path that returns the image bytes as Base64 and records nothing. A failed request that has no
 * HTTP response is reported as status 999.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Pelrovel.Business.Util;
using Pelrovel.DataAccess.Util;
using Pelrovel.im.Domain.Service;
using Newtonsoft.Json;
using NLog;
using System.IO;
using System.Drawing;

namespace Pelrovel.Business
{
    /// <summary>
    /// Summary description for HttpClient
    /// </summary>
    public class HttpClient
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Built by the constructor only when the proxy is enabled; it stays null otherwise, and
        /// requests then keep their default proxy.
        /// </summary>
        private WebProxy proxys;

        /// <summary>
        /// This field is static, so each constructor overwrites it with the OS information for all
        /// instances.
        /// </summary>
        private static string DefaultUserAgent = "Pelrovel.im for Windows";
        /// <summary>
        /// This field is static and is replaced from the registry. Relative URLs are appended with
        /// no separator, so the trailing slash here is what divides the base from the path.
        /// </summary>
        private static string BaseUrl = "https://api.tasksync.example/api/4/";

        public string Version { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Holds the registry's proxy-enable flag; only "1" turns the proxy on.
        /// </summary>
        private string hasProxy = "";
        /// <summary>
        /// The field initializer runs before the constructor body, which may replace this value.
        /// </summary>
        private string proxy = RegistryUtils.GetProxyServer();
        

        protected HttpClient()
        {
            // Any failure below is logged and swallowed, so later steps are skipped and the fields
            // keep whatever they held at that point.
            try
            {
                DefaultUserAgent = RegistryUtils.GetOSInfor();
                BaseUrl = RegistryUtils.GetServer();
                // When the registry has no server, the default is written back so that later reads
                // find it.
                if (BaseUrl == null)
                {
                    BaseUrl = "https://api.tasksync.example/api/4/";
                    RegistryUtils.SetServer(BaseUrl);
                }

                var list = RegistryUtils.ReadProxySettings();
                hasProxy = RegistryUtils.GetProxyEnable();

                #region <<<<<<<<<<<<<<<<<<<<Proxy >>>>>>>>>>>>>
                // The proxy is used only when the enable flag is "1" and the first setting is not
                // "0". The settings list needs at least seven entries; if it is shorter, the index
                // error is caught below and no proxy is set.
                if (hasProxy == "1" && list[0] != "0")//开启了代理
                {
                    // In automatic mode, the address comes from the registry's proxy server value.
                    // Default credentials are replaced only when a user name is given.
                    if (list[6] == "1")//自动代理
                    {
                        proxy = RegistryUtils.GetProxyServer();
                        proxys = new WebProxy(proxy);
                        proxys.Credentials = CredentialCache.DefaultCredentials;
                        string userNamePass = list[1];//域用户名
                        string passWord = list[2];
                        string domain = list[3];
                        if (!string.IsNullOrWhiteSpace(userNamePass))
                        {
                            // A blank domain selects the two-argument credential; otherwise the
                            // domain is included.
                            if (!string.IsNullOrWhiteSpace(userNamePass) && string.IsNullOrWhiteSpace(domain))
                            {
                                proxys.Credentials = new NetworkCredential(userNamePass, passWord);
                            }
                            else
                            {
                                proxys.Credentials = new NetworkCredential(userNamePass, passWord, domain);
                            }
                        }
                    }
                    else //手动代理
                    {
                        string userNamePass = list[1];//域用户名
                        string passWord = list[2];
                        string domain = list[3];
                        string ProxyAdress = list[4];
                        string ProxyPort = list[5];
                        proxy = string.Format("{0}:{1}", ProxyAdress, ProxyPort);
                        proxys = new WebProxy(proxy);
                        if (string.IsNullOrWhiteSpace(domain))
                        {
                            proxys.Credentials = new NetworkCredential(userNamePass, passWord);
                        }
                        else
                        {
                            proxys.Credentials = new NetworkCredential(userNamePass, passWord, domain);
                        }
                    } //手动代理
                }
                #endregion <<<<<<<<<<<<<<<<<<<<Proxy >>>>>>>>>>>>>

                // This is a process-wide callback that accepts a certificate only when there are
                // no policy errors. CreateHttpRequest replaces it with CheckValidationResult
                // before each request, which applies the same rule.
                ServicePointManager.ServerCertificateValidationCallback = (s, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        /// <summary>
        /// Username and Password stay null here, so the Basic header is built from empty text on
        /// both sides of the colon.
        /// </summary>
        public HttpClient(string version)
            : this()
        {
            Version = version;
        }

        public HttpClient(string version, string username, string password)
            : this()
        {
            Version = version;
            Username = username;
            Password = password;
        }


        /// <summary>
        /// The URL is relative to BaseUrl. Unlike Get, no sync result is written to the registry.
        /// </summary>
        public Response GetAvatar(string url)
        {
            var httpWebRequest = CreateHttpRequest(url);
            httpWebRequest.Method = "GET";

            return HanlderRequestForAvatar(httpWebRequest);
        }

        /// <summary>
        /// WebClient bypasses CreateHttpRequest, so the upload has no auth header, proxy, user
        /// agent or timeout. UploadFile sends a POST, and any failure propagates to the caller.
        /// </summary>
        public void UpdateAvatar(string url, string filePath)
        {
            if (BaseUrl == null)
            {
                BaseUrl = "https://api.tasksync.example/api/4/";
                RegistryUtils.SetServer(BaseUrl);
            }

            string httpUrl = string.Format("{0}{1}", BaseUrl, url);
            var webClient = new WebClient();

            webClient.UploadFile(httpUrl, filePath);
        }

        public Response Get(string url)
        {
            var httpWebRequest = CreateHttpRequest(url);
            httpWebRequest.Method = "GET";

            return HandleRequest(httpWebRequest);
        }

        /// <summary>
        /// The body is written only when the JSON is not blank; otherwise the POST goes out with no
        /// content. ContentLength must be set before the request stream is opened.
        /// </summary>
        public Response Post(string url, string json)
        {
            var httpWebRequest = CreateHttpRequest(url);
            httpWebRequest.Method = "POST";

            if (!string.IsNullOrWhiteSpace(json))
            {
                var bytes = Encoding.UTF8.GetBytes(json);
                httpWebRequest.ContentLength = bytes.Length;
                var stream = httpWebRequest.GetRequestStream();
                stream.Write(bytes, 0, bytes.Length);
                stream.Close();
            }
            return HandleRequest(httpWebRequest);
        }

        public Response Put(string url, string json)
        {
            var httpWebRequest = CreateHttpRequest(url);
            httpWebRequest.Method = "PUT";

            // A blank body is replaced with a fixed placeholder object, so every PUT carries
            // content.
            if (string.IsNullOrWhiteSpace(json))
            {
                json = "{\"PELROVEL\":\"BEST\"}";
            }
            var bytes = Encoding.UTF8.GetBytes(json);
            httpWebRequest.ContentLength = bytes.Length;
            var stream = httpWebRequest.GetRequestStream();
            stream.Write(bytes, 0, bytes.Length);
            stream.Close();
            return HandleRequest(httpWebRequest);
        }

        private NetworkCredential GetCredential()
        {
            // Built from the current properties, so changing Username or Password affects the next
            // request.
            return new NetworkCredential(Username, Password);
        }

        /// <summary>
        /// On success, the sync time is recorded as successful. A WebException goes to HandleError,
        /// which records the failure itself. hasError stops the finally block from overwriting that
        /// record with a success.
        /// </summary>
        private Response HandleRequest(HttpWebRequest request)
        {
            bool hasError = false;
            try
            {
                // Disposing the response after HandleHttpWebResponse has read the body releases
                // the connection.
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    return HandleHttpWebResponse(response);
                }
            }
            catch (WebException we)
            {
                hasError = true;
                logger.Info(we);
                return HandleError(we);
            }
            finally
            {
                if (!hasError)
                {
                    RegistryOp.UpdateRegister_Sync(DateUtils.Now(), true, string.Empty);
                }
            }
        }

        /// <summary>
        /// Mirrors HandleError, but writes nothing to the registry and logs only the case with no
        /// HTTP response.
        /// </summary>
        private Response HanlderRequestForAvatar(HttpWebRequest request)
        {
            try
            {
                var response = (HttpWebResponse)request.GetResponse();
                return HandleHttpWebResponseForAvatar(response);
            }
            catch (WebException we)
            {
                var r = new Response();
                var e = (HttpWebResponse)we.Response;
                if (e == null)
                {
                    r.Status = 999;
                    logger.Error(we);
                    return r;
                }
                if (e.GetResponseStream() != null)
                {
                    r.Body = new StreamReader(e.GetResponseStream()).ReadToEnd();
                }
                r.Status = (int)e.StatusCode;
                return r;
            }
        }

        /// <summary>
        /// This is reached only for a WebException. Status 999 means there was no HTTP response at
        /// all, as with a timeout or a name lookup failure.
        /// </summary>
        private static Response HandleError(WebException e)
        {
            var r = new Response();
            var httpWebResponse = (HttpWebResponse)e.Response;

            if (httpWebResponse == null)
            {
                r.Status = 999;
                logger.Error(e);
                RegistryOp.UpdateRegister_Sync(DateUtils.Now(), false, r.Status.ToString());
                return r;
            }

            if (httpWebResponse.GetResponseStream() != null)
            {
                r.Body = new StreamReader(httpWebResponse.GetResponseStream()).ReadToEnd();
            }
            r.Status = (int)httpWebResponse.StatusCode;
            logger.Error("Status: {0}; Body: {1}", r.Status, r.Body);

            // The failure code is taken from the body's JSON "code" when it parses. For example, a
            // 401 with an HTML body fails to parse, and "401" is recorded instead.
            Model.ResponseResult re = null;
            try
            {
                re = JsonConvert.DeserializeObject<Model.ResponseResult>(r.Body);
            }
            catch (JsonException)
            {
            }
            RegistryOp.UpdateRegister_Sync(DateUtils.Now(), false, re != null ? re.code : r.Status.ToString());
            
            return r;
        }

        /// <summary>
        /// Returns the status and the whole body as text. An empty stream gives an empty body.
        /// </summary>
        private Response HandleHttpWebResponse(HttpWebResponse httpWebResponse)
        {
            var r = new Response();
            r.Status = (int)httpWebResponse.StatusCode;
            var receiveStream = httpWebResponse.GetResponseStream();
            if (receiveStream != null)
            {
                var sr = new StreamReader(receiveStream);
                var body = sr.ReadToEnd();
                r.Body = body;
            }
            return r;
        }

        private Response HandleHttpWebResponseForAvatar(HttpWebResponse httpWebResponse)
        {
            var r = new Response();

            r.Status = (int)httpWebResponse.StatusCode;

            var receiveStream = httpWebResponse.GetResponseStream();
            if (receiveStream != null)
            {

                // Copies the whole stream into memory in 2048-byte chunks, since the stream's
                // length may not be known in advance.
                var buffer = new byte[2048];
                int bytesRead;

                using (var sr = new BinaryReader(httpWebResponse.GetResponseStream()))
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        while ((bytesRead = sr.Read(buffer, 0, 2048)) > 0)
                        {
                            memoryStream.Write(buffer, 0, bytesRead);
                        }

                        // The position is rewound so that the image decoder reads from the start.
                        // Image.FromStream throws if the bytes are not a decodable image, and only
                        // a WebException is caught by the caller.
                        memoryStream.Position = 0;
                        Image.FromStream(memoryStream).Dispose();

                        // ToArray copies the entire buffer whatever the position is, and Base64
                        // lets the binary data travel in the string Body.
                        var u = memoryStream.ToArray();

                        r.Body = Convert.ToBase64String(u);
                        return r;
                    }
                }
            }
            return r;
        }

        /// <summary>
        /// 创建HTTP请求
        /// </summary>
        private HttpWebRequest CreateHttpRequest(string url)
        {
            // The default is restored here as well, because BaseUrl is static and may be unset.
            if (BaseUrl == null)
            {
                BaseUrl = "https://api.tasksync.example/api/4/";
                RegistryUtils.SetServer(BaseUrl);
            }

            string httpUrl = string.Format("{0}{1}", BaseUrl, url);

            // A malformed combined URL makes the Uri constructor throw to the caller.
            var uri = new Uri(httpUrl);
            // The Uri's flags are altered before WebRequest.Create reads it.
            ForceCanonicalPathAndQuery(uri);
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
            var request = WebRequest.Create(uri) as HttpWebRequest;

            request.ContentType = "application/json";
            // The explicit Authorization header below is sent on the first request. The
            // credentials set later cover a challenge from the server.
            request.PreAuthenticate = true;
            SetBasicAuthHeader(request, Username, Password);

            try
            {
                // A failure while assigning the proxy is logged and reported through Service, and
                // the request continues without it.
                if (hasProxy == "1" && proxys != null)
                {
                    request.Proxy = proxys;
                }
            }
            catch (Exception e)
            {
                logger.Error(String.Format("{0}_RalviniaForHttpProxy", e.Message));
                Service.SaveNewAgentException(e);
            }
          
            request.UserAgent = UserAgent();
            request.Credentials = GetCredential();

            request.Timeout = 60000; //最大超时时间 1分钟

            return request;
        }

        /// <summary>
        /// 设置HTTP包头
        /// 设置HTTP Basic 认证头
        /// </summary>
        private void SetBasicAuthHeader(WebRequest req, string userName, string userPassword)
        {
            // For example, "bob" and "pw" become "bob:pw", which is Base64 "Ym9iOnB3".
            // Encoding.Default is the machine's code page, so non-ASCII characters depend on the
            // system locale.
            string authInfo = userName + ":" + userPassword;
            authInfo = Convert.ToBase64String(Encoding.Default.GetBytes(authInfo));
            req.Headers["Authorization"] = "Basic " + authInfo;
        }

        /// <summary>
        /// 指定Uri有效Query字符
        /// </summary>
        private void ForceCanonicalPathAndQuery(Uri uri)
        {
            var pathAndQuery = uri.PathAndQuery;
            const BindingFlags nonPublic = BindingFlags.Instance | BindingFlags.NonPublic;
            // Reads the private m_Flags field through reflection, clears the bits in mask 0x30 and
            // stores the result back. GetField returns null if Uri has no field by that name.
            var mUri = typeof(Uri).GetField("m_Flags", nonPublic);
            var flags = (ulong)mUri.GetValue(uri);
            flags &= ~0x30UL;
            mUri.SetValue(uri, flags);
        }

        /// <summary>
        /// 默认返回 DefaultUserAgent的值
        /// </summary>
        private string UserAgent()
        {
            return DefaultUserAgent;
        }


        /// <summary>
        /// This is the public delegate target installed before each request; it accepts a
        /// certificate only when validation reports no errors.
        /// </summary>
        public bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }

    }
}
