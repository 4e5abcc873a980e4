using System;
using System.Text;
namespace QuariVo
{
    /// <summary>
    /// Main connection point for all REST API calls to the AuthServer
    /// </summary>
    public partial class AuthServerRestApi
    {
        private void FormatSendRestRequestFailed(string message, string endpoint)
        {
            _errorMsg = "Error connecting to endpoint:" + endpoint + ". Are you sure you specified the correct endpoint and it can be reached. Error:" + message;
            // Connection failures always report the fixed code 9998.
            ErrorCode = 9998;
        }

        /// <summary>
        /// THis takes the user specified endpoint and modifies it based on known shortcuts.
        /// I.E. sandbox, prod, legacy
        /// </summary>
        /// <param name="endpointRoot"></param>
        /// <returns>converted endpoint</returns>
        private static string GetServerRestEndpoint(string endpointRoot)
        {
            string endpoint = endpointRoot;
            // A full page address ending in ".aspx", in any letter case, is used exactly as given,
            // so no shortcut or suffix is applied to it.
            if (endpointRoot.EndsWith(".aspx", StringComparison.OrdinalIgnoreCase))
            {
                return endpointRoot;
            }

            if (endpointRoot.Equals("sandbox", StringComparison.OrdinalIgnoreCase))
            {
                endpoint = "https://sandbox.authservice.example/AuthServer/REST/OATH/OATHServer.aspx";
            }
            else if (endpointRoot.Equals("prod", StringComparison.OrdinalIgnoreCase) || endpointRoot.Equals("production", StringComparison.OrdinalIgnoreCase))
            {
                endpoint = "https://cloud2.authservice.example/AuthServer/REST/OATH/OATHServer.aspx";
            }
            else if (endpointRoot.Equals("legacy", StringComparison.OrdinalIgnoreCase))
            {
                endpoint = "https://cloud.authservice.example/AuthServer/REST/OATH/OATHServer.aspx";
            }
            else if (endpointRoot.EndsWith("/"))
            {
                endpoint += @"AuthServer/REST/OATH/OATHServer.aspx";
            }

            return endpoint;
        }

        private void SetBasicHttpAuthorizationHeader(System.Net.WebRequest request)
        {
            WriteTraceFile("", "[AuthServerRestApi] Setting Basic Auth Headers");
            // A blank login name is only traced; the header is still built and sent.
            if (string.IsNullOrEmpty(LoginName))
            {
                WriteTraceFile("", "[AuthServerRestApi] Basic Auth Header has some blank credentials");
            }
            // Basic Authentication string
            var authHeader = Convert.ToBase64String(Encoding.ASCII.GetBytes(string.Format("{0}:{1}", LoginName, LoginKey)));

            // Set Authentication header
            request.Headers.Add("Authorization", "Basic " + authHeader);
        }

        /// <summary>
        /// Sets the TLS versions used for requests to TLS 1.1 and TLS 1.2.
        /// </summary>
        private void SetTls()
        {
            // This is a process-wide setting that replaces any earlier protocol choice, so it
            // affects every later request the process makes.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
        }
    }
}
