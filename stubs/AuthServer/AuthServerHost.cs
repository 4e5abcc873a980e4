// Stand-in for the auth server, which this project can't have: see README.md.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace AuthServer
{
    /// <summary>
    /// Listens on one prefix and answers, at any path, a GET of Name.aspx with the line answer
    /// and a POSTed JSON request with a JSON answer (shared/authserver-protocol.md).
    /// Requests are served one at a time from one store.
    /// </summary>
    public class AuthServerHost
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly AuthStore _store = new AuthStore();
        private Thread _thread;

        public AuthServerHost(string prefix)
        {
            Prefix = prefix;
            _listener.Prefixes.Add(prefix);
        }

        public string Prefix { get; }

        /// <summary>
        /// Starts a stand-in on a free port of 127.0.0.1
        /// </summary>
        public static AuthServerHost StartOnFreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            AuthServerHost host = new AuthServerHost("http://127.0.0.1:" + port + "/");
            host.Start();
            return host;
        }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                try
                {
                    Answer(context);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("AuthServer stand-in: " + ex.Message);
                    context.Response.Abort();
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            string baseUrl = request.Url.GetLeftPart(UriPartial.Authority) + path.Substring(0, path.LastIndexOf('/') + 1);
            string contentType;
            string body;

            if (request.HttpMethod == "POST")
            {
                string json;
                using (StreamReader reader = new StreamReader(request.InputStream))
                {
                    json = reader.ReadToEnd();
                }
                body = new JsonCalls(_store, baseUrl).Answer(json, request.Headers["Authorization"]);
                contentType = "application/json";
            }
            else
            {
                string name = Path.GetFileNameWithoutExtension(path);
                body = new AspxCalls(_store, baseUrl).Answer(name, request.QueryString);
                contentType = "text/plain";
            }

            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
