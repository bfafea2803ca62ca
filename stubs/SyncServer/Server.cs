// Stand-in for the sign-in and sync service that Pelrovel.im's Api talks to (its address is
// Registry.Server). It is not that service and keeps no data: it checks the Basic credentials it
// was started with, answers the version check and users/me (the account), and answers the sync
// calls the way the service answers an account that has not been paid for: 402 with code
// "arrearage". Paths it does not know get 404.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace SyncServer
{
    public class Server
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string username;
        private readonly string password;

        public Server(int port, string username, string password)
        {
            this.username = username;
            this.password = password;
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        }

        public void Start()
        {
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            request.InputStream.CopyTo(Stream.Null);
            string path = request.Url.AbsolutePath.Trim('/');
            Console.WriteLine("{0} {1}", request.HttpMethod, request.Url.PathAndQuery);

            if (path == "version")
            {
                // No newer client to offer: an empty download_url tells the app there is no upgrade.
                Send(context, 200, "{\"version\":\"1.0.0\",\"download_url\":\"\"}");
            }
            else if (path != "users/me" && path != "sync/download" && path != "sync/upload"
                     && path != "agent/exceptions" && !path.StartsWith("avatars/"))
            {
                Send(context, 404, "{\"code\":\"not_found\",\"message\":\"No such call.\"}");
            }
            else if (!HasCredentials(request))
            {
                Send(context, 401, "{\"code\":\"unauthorized\",\"message\":\"Wrong user name or password.\"}");
            }
            else if (path == "users/me")
            {
                TimeSpan offset = TimeZoneInfo.Local.BaseUtcOffset;
                string timezone = string.Format("UTC{0}{1:hh\\:mm}", offset < TimeSpan.Zero ? "-" : "+", offset);
                string name = Quote(username);
                Send(context, 200, string.Format("{{\"user_id\":{0},\"username\":{0},\"email\":{0},\"nickname\":{0},\"user_timezone\":\"{1}\"}}", name, timezone));
            }
            else
            {
                Send(context, 402, "{\"code\":\"arrearage\",\"message\":\"The account has not been paid for.\"}");
            }
        }

        /// <summary>
        /// The app sends "Basic " + Base64 of "name:password" in the system's default encoding.
        /// </summary>
        private bool HasCredentials(HttpListenerRequest request)
        {
            string header = request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Basic "))
            {
                return false;
            }
            try
            {
                string given = Encoding.Default.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
                return given == username + ":" + password;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        private static void Send(HttpListenerContext context, int status, string json)
        {
            byte[] body = Encoding.UTF8.GetBytes(json);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private static string Quote(string text)
        {
            return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }
}
