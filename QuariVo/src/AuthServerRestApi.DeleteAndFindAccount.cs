/*
 * Sends three kinds of account request to the auth server: deleting a device token, deleting a
 * user and looking up an account by mobile session token. Each method builds a JSON body by hand,
 * starting with the fields from AddServerAccountInfo, posts it to EndPoint through SendRestJson
 * and passes the parsed reply to GetReponseCode. On a send failure the method calls
 * FormatSendRestRequestFailed. When an exception is thrown, it records the message in _errorMsg
 * and sets ErrorCode to AuthServerApiRestError. Either way it returns false or null, so callers
 * read the error state afterwards.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;

namespace QuariVo
{
    public partial class AuthServerRestApi
    {
        public bool DeleteToken(string username, string printedSerialNumber)
        {

            StringBuilder sb = new StringBuilder();

            try
            {
                sb.Append("{");
                AddServerAccountInfo(sb);
                // Only the last property appended before the closing brace is created with true;
                // the rest pass false.
                sb.Append(CreateJsonStringProperty("type", "delete_device", false));
                sb.Append(CreateJsonStringProperty("username", username, false));
                sb.Append(CreateJsonStringProperty("psn", printedSerialNumber, true));
                sb.Append("}");
                // Only the request type is traced here, not the assembled body.
                WriteTraceFile(username, "[AuthServerRestApi] Request: {0}", "delete_device");

                string restResponseJson = string.Empty;
                if (SendRestJson(sb.ToString(), out restResponseJson, EndPoint))
                {
                    // The reply is parsed as a dynamic object so that GetReponseCode can index
                    // into it.
                    dynamic dynamicObj = JsonConvert.DeserializeObject<object>(restResponseJson);
                    if (!GetReponseCode(dynamicObj, username)) return false;
                }
                else
                {
                    FormatSendRestRequestFailed(restResponseJson, EndPoint);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Every exception ends up here, including a malformed reply that fails to
                // deserialize.
                _errorMsg = ex.Message;
                ErrorCode = AuthServerApiRestError;
                return false;
            }

            return true;
        }


        public bool DeleteUser(string username, bool removeRelated = false)
        {

            // Stays false unless a reply arrives and GetReponseCode accepts it, so a rejected
            // response falls through to the final return as false.
            bool isDeleted = false;
            StringBuilder sb = new StringBuilder();

            try
            {
                sb.Append("{");
                AddServerAccountInfo(sb);
                sb.Append(CreateJsonStringProperty("type", "delete_user", false));

                sb.Append(CreateJsonStringProperty("username", username, false));

                // The flag is sent as the string "1" or "0" rather than as a JSON boolean.
                sb.Append(CreateJsonStringProperty("removeRelated", removeRelated ? "1" : "0", true));
                sb.Append("}");

                WriteTraceFile(username, "[AuthServerRestApi] Request: {0}", sb);

                string restResponseJson = string.Empty;
                if (SendRestJson(sb.ToString(), out restResponseJson, EndPoint))
                {
                    dynamic dynamicObj = JsonConvert.DeserializeObject<object>(restResponseJson);
                    isDeleted = GetReponseCode(dynamicObj, username);
                }
                else
                {
                    FormatSendRestRequestFailed(restResponseJson, EndPoint);
                    return false;
                }
            }
            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                ErrorCode = AuthServerApiRestError;
                return false;
            }

            return isDeleted;
        }

        public Partner FindAccountByMobileSessionToken(string sessionToken) 
        {
            // The partner object is returned only after both fields have been filled from a
            // successful reply.
            Partner partner = new Partner();
            
            StringBuilder sb = new StringBuilder();

            try
            {
                sb.Append("{");
                AddServerAccountInfo(sb);
                sb.Append(CreateJsonStringProperty("type", "find_account_by_mobile_session_token", false));
                sb.Append(CreateJsonStringProperty("sessionToken", sessionToken, true));
                sb.Append("}");

                // No username is known yet, so an empty string is passed wherever the other
                // methods pass one.
                WriteTraceFile(string.Empty, "[AuthServerRestApi] Request: {0}", sb);

                string restResponseJson = string.Empty;
                if (SendRestJson(sb.ToString(), out restResponseJson, EndPoint))
                {
                    dynamic dynamicObj = JsonConvert.DeserializeObject<object>(restResponseJson);
                    if (!GetReponseCode(dynamicObj, string.Empty)) return null;
                    // The cast runs inside the try, so a partnerId that cannot convert to int
                    // makes the method return null.
                    partner.PartnerId = (int)dynamicObj["partnerId"];
                    partner.Username = dynamicObj["username"];
                }
                else
                {
                    FormatSendRestRequestFailed(restResponseJson, EndPoint);
                    return null;
                }
            }
            catch(Exception ex)
            {
                _errorMsg = ex.Message;
                ErrorCode = AuthServerApiRestError;
                return null;
            }

            return partner;
        }
    }
}
