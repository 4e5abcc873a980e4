/*
 * Builds JSON request bodies by hand for four auth-server calls (user search, device QR code, U2F
 * sign keys, server time), sends each through SendRestJson to EndPoint, and maps the dynamically
 * parsed reply into typed results. Every method runs the same sequence: open brace,
 * AddServerAccountInfo (skipped for the time call), properties, closing brace, trace, send,
 * GetReponseCode check, then field reads. Inside the try blocks nothing escapes. A failed send
 * goes to FormatSendRestRequestFailed, and an exception sets _errorMsg and ErrorCode to
 * AuthServerApiRestError. The method then returns its default value instead of throwing.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QuariVo
{
    public partial class AuthServerRestApi
    {
        public UserListItem[] FindUsers(string filter, Constants.FindUserFilterType filterType)
        {
            // Starting with an empty array lets every early return and the catch path hand back a
            // non-null result.
            var users = new UserListItem[0];
            var queryFilterType = string.Empty;
            // Name and LoginName both map to "all", so the server receives the same filter type
            // for either. Raw sends the filter text as a raw query. An unknown enum value throws
            // here, before the try block, so this exception reaches the caller.
            switch (filterType)
            {
                case Constants.FindUserFilterType.Email:
                    queryFilterType = "email";
                    break;
                case Constants.FindUserFilterType.Name:
                    queryFilterType = "all";
                    break;
                case Constants.FindUserFilterType.LoginName:
                    queryFilterType = "all";
                    break;
                case Constants.FindUserFilterType.Raw:
                    queryFilterType = "rawQuery";
                    break;
                default:
                    throw new ArgumentOutOfRangeException("filterType", filterType, null);
            }

            var sb = new StringBuilder();
            try
            {
                sb.Append("{");
                AddServerAccountInfo(sb);
                // Only the last property, written just before the closing brace, is passed true.
                // Any property added later should keep that order.
                sb.Append(CreateJsonStringProperty("type", "find_users", false));
                sb.Append(CreateJsonStringProperty("queryFilter", filter, false));
                sb.Append(CreateJsonStringProperty("queryFilterType", queryFilterType, true));
                sb.Append("}");

                // The trace key is the fixed operation name, because this call has no single
                // username to key the trace on.
                WriteTraceFile("find_users", "[AuthServerRestApi] Request: {0}", sb);

                string jsonResult;
                if (SendRestJson(sb.ToString(), out jsonResult, EndPoint))
                {
                    dynamic json = JsonConvert.DeserializeObject(jsonResult);
                    if (!GetReponseCode(json, "find_users"))
                    {
                        return users;
                    }

                    // A reply without a "Users" member gives null here, and that is handled the
                    // same way as an empty list.
                    JArray foundUsers = json["Users"];
                    if ((null == foundUsers) || (foundUsers.Count < 1))
                    {
                        return users;
                    }

                    // The result array is sized from the response, so a reply with three users
                    // yields exactly three entries. Each entry reads the "Login Name" key, which
                    // contains a space, and "Id". A missing or non-numeric Id makes the int cast
                    // throw, and the catch below handles it.
                    users = new UserListItem[foundUsers.Count];
                    for (var k = 0; k < foundUsers.Count; k++)
                    {
                        users[k] = new UserListItem
                        {
                            LoginName = (string)foundUsers[k]["Login Name"],
                            Id = (int)foundUsers[k]["Id"]
                        };
                    }
                }
                else
                {
                    // The raw reply is passed along so the failure message can include whatever
                    // the server returned.
                    FormatSendRestRequestFailed(jsonResult, EndPoint);
                }
            }
            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                ErrorCode = AuthServerApiRestError;
            }

            return users;
        }

        public string GetDeviceQrCode(string username, string activationId, string accountName, string customChartUrl, out string spMobileActivationUri, bool base64Format = false)
        {
            // Initialising both outputs first means the out parameter is set on every path.
            // Returning null from the catch is distinguishable from the empty string returned when
            // the server rejects the request.
            var qrCode = string.Empty;
            spMobileActivationUri = string.Empty;
            try
            {
                var sb = new StringBuilder();
                sb.Append("{");
                AddServerAccountInfo(sb);
                sb.Append(CreateJsonStringProperty("type", "get_oath_device_qrcode", false));
                sb.Append(CreateJsonStringProperty("username", username, false));
                sb.Append(CreateJsonStringProperty("accountName", accountName, false));
                sb.Append(CreateJsonStringProperty("customChartUrl", customChartUrl, false));
                // The optional format property comes before deviceId because deviceId is the
                // property written last with the true flag.
                if (base64Format)
                {
                    sb.Append(CreateJsonStringProperty("format", "base64", false));
                }
                
                sb.Append(CreateJsonStringProperty("deviceId", activationId, true));
                sb.Append("}");

                // Traces for this call are keyed by username rather than by operation name.
                WriteTraceFile(username, "[AuthServerRestApi] Request: {0}", sb);

                string jsonResult;
                if (SendRestJson(sb.ToString(), out jsonResult, EndPoint))
                {
                    dynamic json = JsonConvert.DeserializeObject(jsonResult);
                    if (GetReponseCode(json, username))
                    {
                        // Both values are read only after a good response code. Otherwise qrCode
                        // stays empty and spMobileActivationUri stays empty as well.
                        qrCode = json["QRCodeURL"];
                        spMobileActivationUri = json["SPMobileInstantActivationUri"];
                    }
                }
                else
                {
                    FormatSendRestRequestFailed(jsonResult, EndPoint);
                }
            }
            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                ErrorCode = AuthServerApiRestError;
                return null;
            }

            return qrCode;
        }

        public U2FKeys[] GetKeys(string username, string printedSerialNumber, string appId)
        {
            var keys = new U2FKeys[0];
            var sb = new StringBuilder();
            try
            {
                sb.Append("{");
                AddServerAccountInfo(sb);
                // The "pre_sign" request asks for the user's registered keys, filtered by appId
                // and the printed serial number sent as "psn".
                sb.Append(CreateJsonStringProperty("type", "pre_sign", false));
                sb.Append(CreateJsonStringProperty("appId", appId, false));
                sb.Append(CreateJsonStringProperty("psn", printedSerialNumber, false));
                sb.Append(CreateJsonStringProperty("username", username, true));
                sb.Append("}");

                WriteTraceFile(username, "[AuthServerRestApi] Request: {0}", sb);

                string jsonResult;
                if (SendRestJson(sb.ToString(), out jsonResult, EndPoint))
                {
                    dynamic json = JsonConvert.DeserializeObject(jsonResult);
                    if (!GetReponseCode(json, username))
                    {
                        return keys;
                    }

                    // Each SignRequest element becomes one U2FKeys entry. If the member is missing
                    // or empty, the empty array from the start of the method is returned.
                    JArray signedRequests = json["SignRequest"];
                    if ((null == signedRequests) || (signedRequests.Count < 1))
                    {
                        return keys;
                    }

                    if (signedRequests.Count < 1)
                    {
                        return keys;
                    }

                    keys = new U2FKeys[signedRequests.Count];
                    for (var k = 0; k < signedRequests.Count; k++)
                    {
                        // The id, state and lastUpdateDate casts go through JToken conversions. A
                        // null or badly formatted value throws, and the catch handles it.
                        keys[k] = new U2FKeys
                        {
                            KeyHandle = (string)signedRequests[k]["keyHandle"],
                            AppId = (string)signedRequests[k]["appId"],
                            SecurityKeyName = (string)signedRequests[k]["securityKeyName"],
                            Version = (string)signedRequests[k]["version"],
                            Id = (int)signedRequests[k]["id"],
                            LastUpdateDate = (DateTime)signedRequests[k]["lastUpdateDate"],
                            State = (int)signedRequests[k]["state"]
                        };
                    }
                }
                else
                {
                    FormatSendRestRequestFailed(jsonResult, EndPoint);
                }
            }
            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                ErrorCode = AuthServerApiRestError;
            }

            return keys;
        }

        public bool GetSystemTime(out long systemTime)
        {
            var success = false;
            var sb = new StringBuilder();
            // -1 is left in place whenever the call fails, so callers can check either the return
            // value or this sentinel.
            systemTime = -1;
            try
            {
                sb.Append("{");
                // This request carries only its type and no account info, so type is both the
                // first and the last property.
                sb.Append(CreateJsonStringProperty("type", "get_system_time", true));
                sb.Append("}");

                WriteTraceFile("get_system_time", "[AuthServerRestApi] Request: {0}", sb);

                string jsonResult;
                if (SendRestJson(sb.ToString(), out jsonResult, EndPoint))
                {
                    dynamic json = JsonConvert.DeserializeObject(jsonResult);
                    success = GetReponseCode(json, "get_system_time");
                    if (success)
                    {
                        // The value is taken as a long without conversion. Its unit is whatever
                        // the server sends.
                        systemTime = (long)json["systemTime"];
                    }
                }
                else
                {
                    FormatSendRestRequestFailed(jsonResult, EndPoint);
                }
            }
            catch (Exception ex)
            {
                _errorMsg = ex.Message;
                ErrorCode = AuthServerApiRestError;
                // The reset is needed because GetReponseCode can already have set success to true
                // before the cast above throws.
                success = false;
            }

            return success;
        }
    }
}
