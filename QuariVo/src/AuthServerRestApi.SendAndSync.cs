/*
 * Builds JSON request bodies by hand for several server operations (password recovery email,
 * tap-auth push responses, device activation, directory sync and event log sync), posts each one
 * through SendRestJson to EndPoint, and reduces the reply to a bool. Most senders share one path:
 * open a brace, add account info, append typed properties, close the brace, trace the text, send
 * it, deserialize the reply as dynamic and pass it to GetReponseCode. A transport failure goes to
 * FormatSendRestRequestFailed, while any exception sets _errorMsg and ErrorCode. The instance
 * settings EndPoint, ProxyAddress and _useHttpHeader are read on every send.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using static QuariVo.Constants;


namespace QuariVo
{
    public partial class AuthServerRestApi
    {
        /// <summary>
        /// Send Password Recovery email
        /// </summary>
        /// <param name="email">Email address to send recovery URL</param>
        /// <param name="fromEmailAddress">FROM email address</param>
        /// <param name="fromEmailName">FROM name displayed into email</param>
        /// <param name="emailSubject">email subject</param>
        /// <param name="emailBody">email body</param>
        /// <param name="resetPasswordUrl">Password Reset URL</param>
        /// <param name="html">If true, body is HTML</param>
        /// <admin_endpoint_ver v="2.7.3"/>
        public bool SendRecoveryEmail(string email, string fromEmailAddress, string fromEmailName,
                                      string emailSubject, string emailBody, string resetPasswordUrl, bool html)
        {
            // Stays false unless the send succeeds and GetReponseCode accepts the parsed reply.
            var result = false;

            var builder = new StringBuilder();

            try
            {
                // The body is assembled as raw text, so every property helper call must sit
                // between the braces, and only the final call passes true while all earlier ones
                // pass false; a newly added property has to keep that order.
                builder.Append("{");
                // Account info is placed directly after the opening brace, ahead of the "type"
                // property.
                AddServerAccountInfo(builder);

                builder.Append(CreateJsonStringProperty("type", "send_password_recovery", false));
                builder.Append(CreateJsonStringProperty("email", email, false));
                builder.Append(CreateJsonStringProperty("fromEmailName", fromEmailName, false));
                builder.Append(CreateJsonStringProperty("fromEmailAddress", fromEmailAddress, false));
                builder.Append(CreateJsonStringProperty("emailSubject", emailSubject, false));
                builder.Append(CreateJsonStringProperty("emailBody", emailBody, false));
                builder.Append(CreateJsonStringProperty("resetPasswordUrl", resetPasswordUrl, false));
                // The flag travels as a string, so html == true is sent as "1" and false as "0".
                builder.Append(CreateJsonStringProperty("html", html ? "1" : "0", true));

                builder.Append("}");

                // The request is traced before sending, so it is logged even when the send fails.
                WriteTraceFile(string.Empty, "[AuthServerRestApi] Request: {0}", builder);

                // On false, response holds a short failure text rather than JSON, which is why it
                // is not parsed in that branch.
                if (this.SendRestJson(builder.ToString(), out string response, EndPoint))
                {
                    // A reply that is not valid JSON throws here and ends in the catch below,
                    // returning false.
                    dynamic jobj = JsonConvert.DeserializeObject<dynamic>(response);
                    result = GetReponseCode(jobj, "send_password_recovery");
                }
                else
                {
                    // result keeps its false value; the failure text and endpoint are handed on
                    // for reporting.
                    FormatSendRestRequestFailed(response, EndPoint);
                }

            }

            catch (Exception e)
            {
                // Any exception from building, sending or parsing records its message and the REST
                // error code, then returns false directly.
                _errorMsg = e.Message;

                ErrorCode = AuthServerApiRestError;

                return false;
            }

            return result;
        }

        /// <summary>
        /// Posts a JSON string and returns true with the reply body in response, or false with a
        /// short message; the outer catch means no exception leaves the method.
        /// </summary>
        public bool SendRestJson(string inJson, out string response, string endPoint)
        {
            try
            {
                // The cast holds for http and https addresses; a malformed or unsupported endpoint
                // throws and is turned into a false return by the outer catch.
                var client = (HttpWebRequest)WebRequest.Create(endPoint);

                client.ContentType = "application/json";
                client.Method = "POST";
                
                WriteTraceFile("proxy", "AuthServerRestApi - _useHttpHeader {0}", _useHttpHeader);

                // A basic authorization header is added only when _useHttpHeader is set.
                if (_useHttpHeader)
                {
                    SetBasicHttpAuthorizationHeader(client);
                }

                // An explicit proxy is set only for a non-empty ProxyAddress; otherwise the
                // request keeps its default proxy setting.
                if (!String.IsNullOrEmpty(ProxyAddress))
                {
                    WriteTraceFile("proxy", "AuthServerRestApi - Setting Proxy {0}", ProxyAddress);

                    // The inner catch keeps a bad proxy address apart from other failures: the
                    // caller gets a fixed message and the details go only to the trace.
                    try
                    {
                        client.Proxy = new WebProxy(ProxyAddress);
                    }
                    catch (Exception exc)
                    {
                        response = "Communications failure. See log.";
                        WriteTraceFile("proxy", "AuthServerRestApi - Setting Proxy:{0} FAILED. Error={1}", ProxyAddress, exc.Message);

                        return false;
                    }
                }



                // The body must be written before GetResponse is called, because the request is
                // sent when the response is requested.
                using (var streamWriter = new StreamWriter(client.GetRequestStream()))
                {
                    streamWriter.Write(inJson);
                    streamWriter.Flush();
                    streamWriter.Close();
                }

                // GetResponse throws a WebException for error HTTP statuses, so those replies end
                // in the catch with the exception message as response.
                var httpResponse = (HttpWebResponse)client.GetResponse();

                // The check is a substring match: "application/json; charset=utf-8" passes, while
                // "text/html" returns false after closing the response.
                if (httpResponse.ContentType.Contains("json") == false)
                {
                    response = "Bad request. See log.";
                    WriteTraceFile(string.Empty, "Invalid Content-Type:{0}. Verify endpoint:{1} is valid", httpResponse.ContentType, endPoint);
                    httpResponse.Close();

                    return false;
                }

                var httpResponseStream = httpResponse.GetResponseStream();

                // Without a stream, response gets a placeholder text while the method still
                // returns true, so callers hand that text to the deserializer.
                if (httpResponseStream != null)
                {
                    using (var streamReader = new StreamReader(httpResponseStream))
                    {
                        response = streamReader.ReadToEnd();
                    }
                }
                else response = "httpResponse.GetResponseStream() == null ";
            }
            catch (Exception e)
            {
                response = e.Message;

                return false;
            }

            return true;
        }

        /// <summary>
        /// Unlike the other senders, this request carries no server account info.
        /// </summary>
        public bool SendTapAuthPushNotificationResponse(string appReqId, int requestId, int errorCode, string errorMessage)
        {
            var result = false;

            var builder = new StringBuilder();

            try
            {
                builder.Append("{");

                builder.Append(CreateJsonStringProperty("type", "tap_auth_response", false));

                builder.Append(CreateJsonIntProperty("requestId", requestId, false));
                // The same requestId value is sent under both "requestId" and "Id".
                builder.Append(CreateJsonIntProperty("Id", requestId, false));
                builder.Append(CreateJsonStringProperty("appReqId", appReqId, false));
                builder.Append(CreateJsonStringProperty("errorMessage", errorMessage, false));
                // errorCode is the final property, so only this call passes true.
                builder.Append(CreateJsonIntProperty("errorCode", errorCode, true));
                builder.Append("}");

                WriteTraceFile(string.Empty, "[AuthServerRestApi] Request: {0}", builder);

                if (this.SendRestJson(builder.ToString(), out string response, EndPoint))
                {
                    dynamic jobj = JsonConvert.DeserializeObject<dynamic>(response);
                    // The reply is checked with the label "tap_auth_response".
                    result = GetReponseCode(jobj, "tap_auth_response");
                }
                else
                {
                    FormatSendRestRequestFailed(response, EndPoint);
                }
            }
            catch (Exception e)
            {
                _errorMsg = e.Message;

                ErrorCode = AuthServerApiRestError;

                return false;
            }

            return result;
        }
        /// <summary>
        /// Requests activation for a user's device identified by its printed serial number,
        /// choosing SMS or email delivery.
        /// </summary>
        public bool SendTokenActivation(string username, string printedSerialNumber, string serverEndpoint,
                                        NotificationTransport deliveryMethod)
        {
            var result = false;

            var builder = new StringBuilder();

            try
            {
                builder.Append("{");

                AddServerAccountInfo(builder);

                builder.Append(CreateJsonStringProperty("type", "send_device_activation", false));
                builder.Append(CreateJsonStringProperty("username", username, false));
                // A null or empty serverEndpoint is sent as an empty string.
                builder.Append(CreateJsonStringProperty("serverEndpoint",
                                                        string.IsNullOrEmpty(serverEndpoint) ? string.Empty : serverEndpoint,
                                                        false));
                // Any transport other than Sms is sent as "email".
                builder.Append(CreateJsonStringProperty("deliveryMethod",
                                                        deliveryMethod == NotificationTransport.Sms ? "sms" : "email",
                                                        false));
                builder.Append(CreateJsonStringProperty("psn", printedSerialNumber, true));
                builder.Append("}");

                // The trace call here receives the username as its first argument, where the other
                // senders pass an empty string.
                WriteTraceFile(username, "[AuthServerRestApi] Request: {0}", builder);

                string response;

                if (this.SendRestJson(builder.ToString(), out response, EndPoint))
                {
                    dynamic jobj = JsonConvert.DeserializeObject<dynamic>(response);

                    // Here the username, not the request type, is the second argument passed to
                    // GetReponseCode.
                    result = GetReponseCode(jobj, username);
                }
                else
                {
                    FormatSendRestRequestFailed(response, EndPoint);
                }
            }

            catch (Exception e)
            {
                _errorMsg = e.Message;

                ErrorCode = AuthServerApiRestError;

                return false;
            }

            return result;
        }

        /// <summary>
        /// Sends one batch of directory users; group and last are passed through unchanged.
        /// </summary>
        public bool SyncDirectory(DirectorySyncUser[] adusers, int group, bool last)
        {
            var result = false;

            var builder = new StringBuilder();

            try
            {
                builder.Append("{");
                AddServerAccountInfo(builder);

                builder.Append(CreateJsonStringProperty("type", "directory_sync_start", false));
                builder.Append(CreateJsonBoolProperty("last", last, false));
                // The whole user array is serialized by Newtonsoft first and its text is embedded
                // as the "adusers" value; Indented formatting only adds whitespace to the body.
                builder.Append(CreateJsonArrayProperty("adusers", JsonConvert.SerializeObject(adusers, Newtonsoft.Json.Formatting.Indented), false));
                builder.Append(CreateJsonIntProperty("group", group, true));
                builder.Append("}");

                WriteTraceFile(string.Empty, "[AuthServerRestApi] Request: {0}", builder);

                if (this.SendRestJson(builder.ToString(), out string response, EndPoint))
                {
                    dynamic jobj = JsonConvert.DeserializeObject<dynamic>(response);
                    result = GetReponseCode(jobj, "event_log_sync_start");
                }

                else
                {
                    FormatSendRestRequestFailed(response, EndPoint);
                }
            }

            catch (Exception e)
            {
                _errorMsg = e.Message;

                ErrorCode = AuthServerApiRestError;

                return false;
            }

            return result;
        }

        /// <summary>
        /// Synchronize back-end audit log entries with a controller
        /// </summary>
        /// <param name="syncItem">Sync item containing audit log messages and auto-incremented value</param>
        /// <returns>Returns true if message was successfully sent, false otherwise. Check error code for root cause of
        /// any failures.</returns>
        /// <admin_endpoint_ver v="2.7.3"/>
        public bool SyncEventLog(out EventSyncItem syncItem)
        {
            // syncItem is created before the try, so the caller gets a non-null object on every
            // path, with default fields when the call fails.
            syncItem = new EventSyncItem();

            var result = false;

            var builder = new StringBuilder();

            try
            {
                builder.Append("{");
                AddServerAccountInfo(builder);

                // The request carries only account info and the type.
                builder.Append(CreateJsonStringProperty("type", "event_log_sync_start", false));
                builder.Append("}");

                WriteTraceFile(string.Empty, "[AuthServerRestApi] Request: {0}", builder);

                if (this.SendRestJson(builder.ToString(), out string response, EndPoint))
                {
                    dynamic jobj = JsonConvert.DeserializeObject<dynamic>(response);
                    result = GetReponseCode(jobj, "event_log_sync_start");

                    // Reply fields are copied only when the response code is accepted.
                    if (result == true)
                    {
                        // Values are read through the dynamic indexer and converted at run time; a
                        // value that does not convert throws into the catch, returning false.
                        syncItem.Message = jobj["message"];
                        syncItem.Severity = jobj["severity"];
                        // resultCode is optional in the reply; when it is absent, ResultCode keeps
                        // the value it received when the item was created.
                        if (jobj["resultCode"] != null)
                        {
                            syncItem.ResultCode = jobj["resultCode"];
                        }
                    }
                }

                else
                {
                    FormatSendRestRequestFailed(response, EndPoint);
                }
            }

            catch (Exception e)
            {
                _errorMsg = e.Message;

                ErrorCode = AuthServerApiRestError;

                return false;
            }

            return result;
        }
    }
}
