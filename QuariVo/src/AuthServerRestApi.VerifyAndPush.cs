/*
 * Builds auth-server requests by hand as JSON text, sends each one to EndPoint through
 * SendRestJson, and reads the reply with Newtonsoft's dynamic parsing. Every method follows the
 * same path: open a brace, usually add the server account info, append properties (the last one
 * passes true), close the brace, trace the request, send it, then pass the parsed result to
 * GetReponseCode before reading any field. Failures are reported in three ways. Transport failures
 * go to FormatSendRestRequestFailed, and caught exceptions set the shared _errorMsg and ErrorCode.
 * A negative response code simply leaves the method's default result. SendPushMessage yields an
 * authnUserReqId that IsPushUserAuthenticated takes to poll for the user's approval.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace QuariVo
{
    public partial class AuthServerRestApi
    {
        #region Methods_ApiCalls

        /// <summary>
        /// Get a list of methods that we can verify
        /// </summary>
        /// <param name="username"></param>
        /// <param name="printedSerialNumber"></param>
        /// <param name="methods"></param>
        /// <returns></returns>
        public bool GetVerifyMethods(string username, string printedSerialNumber, out string[] methods)
        {
            bool rval = false;
            // The placeholder array stays in place whenever the call fails, so callers get a
            // one-element array rather than null.
            methods = new string[]{"NA"};
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("{");
                AddServerAccountInfo(sb);
                // Only the final property passes true as the third argument, directly before the
                // closing brace is appended.
                sb.Append(CreateJsonStringProperty("type", "get_verified_methods", false));
                sb.Append(CreateJsonStringProperty("psn", printedSerialNumber, false));
                sb.Append(CreateJsonStringProperty("username", username, true));
                sb.Append("}");
                // The builder is traced as is, because this request carries no password.
                WriteTraceFile(username, "[AuthServerRestApi] Request: {0}", sb);
                string requestJsonResp = null;

                if (SendRestJson(sb.ToString(), out requestJsonResp, EndPoint))
                {
                    // The reply is parsed as dynamic so fields can be read by name without a fixed
                    // response type.
                    dynamic results = JsonConvert.DeserializeObject<dynamic>(requestJsonResp);

                    rval = GetReponseCode(results, username);
                    if (rval)
                    {
                        // This field is read only after a success code. If it is absent, the
                        // conversion throws, and the catch below turns that into a false return.
                        methods = results["methods"].ToObject<string[]>();
                    }
                }
                else
                {
                    // rval is still false here, so a transport failure returns false after the
                    // failure details are recorded.
                    FormatSendRestRequestFailed(requestJsonResp, EndPoint);
                }

            }
            catch (Exception exc)
            {
                // An exception from building, sending or parsing is turned into a false return,
                // with the message and error code kept on the instance for the caller to read.
                _errorMsg = exc.Message;
                ErrorCode = AuthServerApiRestError;
                return false;
            }

            return rval;
        }//GetVerifyMethods

        /// <summary>
        /// Checks whether the user has approved the push request with the given request Id.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="authnUserReqId"></param>
        /// <returns></returns>
        public bool IsPushUserAuthenticated(string username, string authnUserReqId)
        {
            bool rval = false;

            StringBuilder sb = new StringBuilder();
            try
            {
                // Unlike the other requests here, this body gets no AddServerAccountInfo call. It
                // carries only the type, username and request id.
                sb.Append("{");
                sb.Append(CreateJsonStringProperty("type", "is_user_push_authenticated", false));
                sb.Append(CreateJsonStringProperty("username", username, false));
                // This id is the authnUserReqId that SendPushMessage hands back through its
                // pushToken out parameter.
                sb.Append(CreateJsonStringProperty("authnUserReqId", authnUserReqId, true));
                sb.Append("}");
                WriteTraceFile("", "[AuthServerRestApi] Request: {0}", sb);
                string requestJsonResp = null;

                if (SendRestJson(sb.ToString(), out requestJsonResp, EndPoint))
                {
                    dynamic results = JsonConvert.DeserializeObject<dynamic>(requestJsonResp);
                    // The result is just the response code check, so false can mean the push is
                    // not yet approved, was refused, or the call failed.
                    rval = GetReponseCode(results, "is_user_push_authenticated");
                }
                else
                {
                    FormatSendRestRequestFailed(requestJsonResp, EndPoint);
                }
            }
            catch (Exception exc)
            {
                _errorMsg = exc.Message;
                ErrorCode = AuthServerApiRestError;
                return false;
            }
            return rval;
        }//IsPushUserAuthenticated

        /// <summary>
        /// Due to the varying User info required (ie user phone number vs user id and ASSP options, we use dynamic calls instead of a rigid
        /// DTO to set rid etc
        /// </summary>
        /// <param name="rid"></param>
        /// <param name="mid"></param>
        /// <param name="newPassword"></param>
        /// <param name="fromEmailAddress"></param>
        /// <param name="fromEmailName"></param>
        /// <param name="emailSubject"></param>
        /// <param name="emailBody"></param>
        /// <param name="html"></param>
        /// <returns></returns>
        public bool PasswordRecoveryChangePassword(
            string rid,
            string mid,
            string newPassword,
            string fromEmailAddress,
            string fromEmailName,
            string emailSubject,
            string emailBody,
            bool html)
        {
            bool rval = false;

            // This method has no try/catch. Unlike its siblings, an exception from building,
            // sending or parsing reaches the caller instead of setting _errorMsg and ErrorCode.
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            AddServerAccountInfo(sb);
            sb.Append(CreateJsonStringProperty("type", "password_recovery_change_password", false));
            sb.Append(CreateJsonStringProperty("rid", rid, false));
            sb.Append(CreateJsonStringProperty("mid", mid, false));
            sb.Append(CreateJsonStringProperty("pw", newPassword, false));
            sb.Append(CreateJsonStringProperty("fromEmailName", fromEmailName, false));
            sb.Append(CreateJsonStringProperty("fromEmailAddress", fromEmailAddress, false));
            sb.Append(CreateJsonStringProperty("emailSubject", emailSubject, false));
            sb.Append(CreateJsonStringProperty("emailBody", emailBody, false));
            // The flag is sent as a string, so true becomes "1" and false becomes "0".
            sb.Append(CreateJsonStringProperty("html", (html ? "1" : "0"), true));
            sb.Append("}");
            WriteTraceFile("password_recovery_change_password", "[AuthServerRestApi] Request: {0}",
                sb.ToString().Replace(CreateJsonStringProperty("pw", newPassword, false), CreateJsonStringProperty("pw", "****", false)));
            string requestJsonResp = null;

            if (SendRestJson(sb.ToString(), out requestJsonResp, EndPoint))
            {
                dynamic results = JsonConvert.DeserializeObject<dynamic>(requestJsonResp);
                // The result is only whether the response code check passed. Nothing else is read
                // from the reply.
                rval = GetReponseCode(results, "password_recovery_change_password");
            }
            else
            {
                FormatSendRestRequestFailed(requestJsonResp, EndPoint);
            }

            return rval;
        }// PasswordRecoveryChangePassword


        /// <summary>
        /// Returns the provisionToken from the reply on success. It returns an empty string when
        /// sending fails or the response code check fails, and null when an exception is caught, so
        /// callers must handle both empty and null.
        /// </summary>
        public string ProvisionPushDevice(
            string username,
            string password,
            string activationId,
            Constants.PushMobileOsType pushType,
            string deviceName,
            string token,
            string relyingPartner
            )
        {
            string pushToken = string.Empty;
            
            
            try
            {
              
                StringBuilder sb = new StringBuilder();
                sb.Append("{");
                AddServerAccountInfo(sb);
                // The request type is get_oath_device_qrcode, and the reply field read on success
                // is provisionToken.
                sb.Append(CreateJsonStringProperty("type", "get_oath_device_qrcode", false));
                sb.Append(CreateJsonStringProperty("username", username, false));
                sb.Append(CreateJsonStringProperty("pw", password, false));
                // The push OS type goes out as its integer enum value through the int property
                // helper, not as a string.
                sb.Append(CreateJsonIntProperty("pushType", (int)pushType, false));
                sb.Append(CreateJsonStringProperty("deviceName", deviceName, false));
                sb.Append(CreateJsonStringProperty("token", token, false));
                sb.Append(CreateJsonStringProperty("relyingPartner", relyingPartner, false));
                // The activationId parameter is sent under the name deviceId.
                sb.Append(CreateJsonStringProperty("deviceId", activationId, true));
                sb.Append("}");

                WriteTraceFile(username, "[AuthServerRestApi] Request: {0}",
                    sb.ToString().Replace(CreateJsonStringProperty("pw", password, false), CreateJsonStringProperty("pw", "****", false)));
                string requestJsonResp = null;

                if (SendRestJson(sb.ToString(), out requestJsonResp, EndPoint))
                {
                    dynamic results = JsonConvert.DeserializeObject<dynamic>(requestJsonResp);

                   bool rval = GetReponseCode(results, username);
                    if (rval)
                    {
                        // The dynamic token is assigned straight to the string result.
                        pushToken = results["provisionToken"];

                    }
                }
                else
                {
                    FormatSendRestRequestFailed(requestJsonResp, EndPoint);
                }
            }
            catch (Exception exc)
            {
                _errorMsg = exc.Message;
                ErrorCode = AuthServerApiRestError;
                // Returning null here sets an exception apart from an ordinary failure, which
                // leaves the empty-string default.
                return null;
            }

            return pushToken;
        }

        /// <summary>
        /// Sends an OTP to the user by the given delivery method.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="deliveryMethod"></param>
        /// <param name="allowNoTokens"></param>
        /// <returns></returns>
        public bool SendOtp(string username, Constants.SendOtpDeliveryMethods deliveryMethod, bool allowNoTokens = false)
        {
            bool rval = false;

            StringBuilder sb = new StringBuilder();
            try
            {
                sb.Append("{");
                AddServerAccountInfo(sb);
                sb.Append(CreateJsonStringProperty("type", "send_oath_otp", false));
                sb.Append(CreateJsonStringProperty("username", username, false));
                //if allowed no tokens, when the api is sends a message, 
                //it will not return an error if the user has no methods to send the message to
                sb.Append(CreateJsonBoolProperty("allowNoTokens", allowNoTokens, false));
                // The delivery method is sent as the enum's integer value rendered as a string.
                // For example, a member whose value is 2 goes out as "2".
                sb.Append(CreateJsonStringProperty("deliveryMethod", (((int)deliveryMethod)).ToString(), true));
                sb.Append("}");
                WriteTraceFile(username, "[AuthServerRestApi] Request: {0}", sb);
                string requestJsonResp = null;

                if (SendRestJson(sb.ToString(), out requestJsonResp, EndPoint))
                {
                    dynamic results = JsonConvert.DeserializeObject<dynamic>(requestJsonResp);
                    // Only the response code decides the result. No OTP value is returned to the
                    // caller.
                    rval = GetReponseCode(results, username);
                }
                else
                {
                    FormatSendRestRequestFailed(requestJsonResp, EndPoint);
                }
            }
            catch (Exception exc)
            {
                _errorMsg = exc.Message;
                ErrorCode = AuthServerApiRestError;
                return false;
            }

            return rval;
        }//SendOtp

        public bool SendPushMessage(
            string username,
            Constants.SendPushMessageDeliveryMethods sendMethod,
            string account,
            string displayLoginName,
            string appName,
            string action,
            string rp,
            out string pushToken)
        {
            

            // pushToken is cleared first, so it is empty on every failure path, including a caught
            // exception.
            pushToken = string.Empty;
            bool rval = false;

            StringBuilder sb = new StringBuilder();
            try
            {
                sb.Append("{");
                AddServerAccountInfo(sb);
                sb.Append(CreateJsonStringProperty("type", "send_push_message", false));
                sb.Append(CreateJsonStringProperty("username", username, false));
                // The display login name, not the username, is what is sent as authnAccount.
                sb.Append(CreateJsonStringProperty("authnAccount", displayLoginName, false)); //account display
                // The action text is sent as authnReason, and rp is sent as relyingPartyUrl on the
                // next line.
                sb.Append(CreateJsonStringProperty("authnReason", action, false));
                sb.Append(CreateJsonStringProperty("relyingPartyUrl", rp, false));
                sb.Append(CreateJsonStringProperty("appName", appName, false));
                // As in SendOtp, the enum's integer value goes out as a string property, and being
                // last it passes true.
                sb.Append(CreateJsonStringProperty("deliveryMethod", (((int)sendMethod)).ToString(), true));
                sb.Append("}");
                WriteTraceFile(username, "[AuthServerRestApi] Request: {0}", sb);
                string requestJsonResp = null;

                if (SendRestJson(sb.ToString(), out requestJsonResp, EndPoint))
                {
                    dynamic results = JsonConvert.DeserializeObject<dynamic>(requestJsonResp);

                    rval = GetReponseCode(results, username);
                    if (rval)
                    {
                        // This request id is what IsPushUserAuthenticated later sends back to
                        // check whether the user approved the push.
                        pushToken = results["authnUserReqId"];
                    }
                }
                else
                {
                    FormatSendRestRequestFailed(requestJsonResp, EndPoint);
                }
            }
            catch (Exception exc)
            {
                _errorMsg = exc.Message;
                ErrorCode = AuthServerApiRestError;
                return false;
            }

            return rval;
        }//SendPushMessage

        #endregion
    }//AuthServerRestApi
}//namespace
