/*
 * Builds JSON request bodies for an authentication server's REST interface by string
 * concatenation, sends them, and turns the reply's errorCode and errorMessage into the ErrorCode
 * and ErrorMsg properties. Each constructor turns tracing off, stores whichever of credentials,
 * endpoint and header flag it is given, then calls SetTls. A request method opens a brace, appends
 * account info through AddServerAccountInfo, adds properties with the CreateJson helpers, closes
 * the brace and passes the text to SendRestJson. A reply is parsed by GetReponseCode; a failed
 * send goes to FormatSendRestRequestFailed. ErrorCode and the message are shared instance state
 * that each call overwrites, so read them right after the call.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net;
using SoltaVex.Logger;
using System.Text;
using System.Web;

namespace QuariVo
{
    public partial class AuthServerRestApi
    {
        /// <summary>
        /// Set as ErrorCode when a request method catches an exception.
        /// </summary>
        public const int AuthServerApiRestError = 9999;
        public string EndPoint
        {
            get { return _endPoint; }
            // The value passed in is not stored as given; it first goes through
            // GetServerRestEndpoint, and the getter returns that result.
            set { _endPoint = GetServerRestEndpoint(value); }
        }
        public int ErrorCode { get; private set; }
        public string ErrorMsg { get { return _errorMsg; } }
        public string LoginKey { get { return _loginKey; } set { _loginKey = value; } }
        public string LoginName { get { return _loginName; } set { _loginName = value; } }
        public string ProxyAddress { get; set; } = string.Empty;
        public bool TracingOn { get { return log.TraceOn; } set { log.TraceOn = value; } }
        public bool UseHttpAuthHeader { set { _useHttpHeader = value; } }

        private string _endPoint = string.Empty;
        private string _errorMsg = string.Empty;
        private string _loginKey = string.Empty;
        private string _loginName = string.Empty;
        private bool _useHttpHeader = false;
        private GalleTix log = new GalleTix
        {
            MessageTimestampFormat = "MM/dd/yyyy HH:mm:ss.fff"
        };

        public AuthServerRestApi()
        {
            log.TraceOn= false;

            SetTls();
        }

        public AuthServerRestApi(string serverEndPoint, bool useHttpHeader = false)
        {
            log.TraceOn= false;
            EndPoint = serverEndPoint;
            _useHttpHeader = useHttpHeader;

            SetTls();
        }

        public AuthServerRestApi(string accountLoginName, string accountLoginKey, string serverEndPoint, bool useHttpHeader = false)
        {
            log.TraceOn = false;
            LoginName = accountLoginName;
            LoginKey = accountLoginKey;
            EndPoint = serverEndPoint;
            _useHttpHeader = useHttpHeader;

            SetTls();
        }
        /// <summary>
        /// Inserts val unquoted and unescaped, so it must already be valid JSON text.
        /// </summary>
        protected static string CreateJsonArrayProperty(string prop, string val, bool lastProp)
        {
            // For example, ("codes", "[1,2]", false) gives ` "codes": [1,2],`.
            string json = " \"" + prop + "\": " + val;
            if (!lastProp)
                json = json + ",";
            return json;
        }
        protected static string CreateJsonBoolProperty(string prop, bool val, bool lastProp)
        {
            // bool.ToString gives "True" or "False", so it is lowercased to match JSON's true and
            // false.
            string json = " \"" + prop + "\": " + val.ToString().ToLower();
            // The trailing comma separates this property from the next one. The caller must pass
            // true for the final property, or the object ends with a comma before the closing
            // brace.
            if (!lastProp)
                json = json + ",";
            return json;
        }
        protected static string CreateJsonIntProperty(string prop, int val, bool lastProp = false)
        {
            // For example, ("syncSize", 5) with the default lastProp gives ` "syncSize": 5,`.
            string json = " \"" + prop + "\": " + val.ToString();
            if (!lastProp)
                json = json + ",";
            return json;
        }
        protected static string CreateJsonStringProperty(string prop, string val, bool lastProp = false)
        {
            // JavaScriptStringEncode escapes quotes, backslashes and control characters so the
            // value cannot break the surrounding quotes.
            string json = " \"" + prop + "\": \"" + HttpUtility.JavaScriptStringEncode(val) + "\"";
            if (!lastProp)
                json = json + ",";
            return json;
        }
        protected bool GetReponseCode(dynamic jsonIn, string username)
        {
            bool retVal = false;
            // Starts at -1, so a reply with no usable errorCode leaves -1 instead of a previous
            // call's code.
            ErrorCode = -1;
            _errorMsg = string.Empty;
            WriteTraceFile(username, "[AuthServerRestApi] Response: {0}", jsonIn.ToString());
            try
            {
                if (jsonIn["errorCode"] != null)
                {
                    // Success means the errorCode text is exactly "0"; any other value returns
                    // false.
                    retVal = (jsonIn["errorCode"].ToString()).Equals("0");
                    ErrorCode = (int)jsonIn["errorCode"];

                    if (ErrorCode != 0)
                    {
                        if (jsonIn["errorMessage"] != null)
                        {
                            _errorMsg = jsonIn["errorMessage"].ToString();
                            ErrorCode = (int)jsonIn["errorCode"];
                        }
                        else
                            _errorMsg = "jsonIn[\"errorMessage\"] == null";
                    }
                }
                else
                    _errorMsg = "jsonIn[\"errorCode\"] == null";
            }
            catch (Exception ex)
            {
                // Covers a reply that is not a JSON object or an errorCode that cannot be cast to
                // int.
                _errorMsg = ex.Message;
            }
            return retVal;
        }
        public bool ActivateOtpDevice(string username, string otp1, string otp2, int syncSize, string printedSerialNumber)
        {
            bool retVal = false;
            StringBuilder sb = new StringBuilder();

            try
            {
                sb.Append("{");
                AddServerAccountInfo(sb);
                // Only the psn property passes true, because it is appended last before the
                // closing brace.
                sb.Append(CreateJsonStringProperty("type", "active_oath_device", false));
                sb.Append(CreateJsonStringProperty("username", username, false));
                sb.Append(CreateJsonStringProperty("otp1", otp1, false));
                sb.Append(CreateJsonStringProperty("otp2", otp2, false));
                sb.Append(CreateJsonStringProperty("psn", printedSerialNumber, true));
                sb.Append("}");
                WriteTraceFile(username, "[AuthServerRestApi] Request: {0}", sb);

                string jsonResponse;
                if (SendRestJson(sb.ToString(), out jsonResponse, EndPoint))
                {
                    dynamic jsonIn = JsonConvert.DeserializeObject(jsonResponse);
                    retVal = GetReponseCode(jsonIn, username);
                }
                else
                {
                    // Reached when the send fails. The response text and endpoint go to
                    // FormatSendRestRequestFailed instead of being parsed.
                    FormatSendRestRequestFailed(jsonResponse, EndPoint);
                }
            }
            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                // Parsing or sending errors are reported with this code rather than a server code.
                ErrorCode = AuthServerApiRestError;
                return false;
            }

            return retVal;
        }
    }
}
