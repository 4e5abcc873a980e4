/*
 * Looks up a user on the authentication server by building a JSON request string by hand, sending
 * it to EndPoint and mapping the dynamic reply into a User with its devices. The lookup returns
 * null when the send fails, when GetReponseCode rejects the reply, or when any exception is
 * thrown; in the exception case the message and ErrorCode are recorded first.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QuariVo {
    public partial class AuthServerRestApi {
        public User FindUser(string username, bool checkEmail = false) {
            var ret = new User();
            var sbRequest = new StringBuilder();

            try {
                sbRequest.Append("{");
                AddServerAccountInfo(sbRequest);
                // Only the username property passes true as its last argument, and it is the final
                // member before the closing brace.
                sbRequest.Append(CreateJsonStringProperty("type", "find_user", false));
                sbRequest.Append(CreateJsonBoolProperty("checkEmail", checkEmail, false));
                sbRequest.Append(CreateJsonStringProperty("username", username, true));

                sbRequest.Append("}");

                WriteTraceFile(username, "[AuthServerRestApi] Request: {0}", sbRequest);

                if (SendRestJson(sbRequest.ToString(), out var sBuff, EndPoint)) {
                    dynamic response = JsonConvert.DeserializeObject<object>(sBuff);

                    if (!GetReponseCode(response, username)) {
                        return null;
                    }

                    ret.Status = (int)response["userStatus"];
                    ret.LoginName = response["username"];
                    ret.FirstName = response["firstName"];
                    ret.LastName = response["lastName"];
                    ret.CellPhone = response["mobile"];
                    ret.Email = response["email"];
                    ret.PasswordReset = false;
                    // A pw value of "{reset}" in any letter case marks a pending password reset; a
                    // missing or different value leaves it false.
                    if (response["pw"] != null && response["pw"].ToString().ToLower().Equals("{reset}")) {
                        ret.PasswordReset = true;
                    }
                    ret.BypassMFA = false;
                    // Only the exact text "1" turns the bypass on, so "true" or 1.0 leave it
                    // false.
                    if (response["bypassMFA"] != null && response["bypassMFA"].ToString().Equals("1")) {
                        ret.BypassMFA = true;
                    }

                    // Preset to an empty array so that a reply with no or an empty Devices list
                    // still returns a user with zero devices, never null.
                    ret.Devices = new Device[0];
                    var devices = (JArray)response["Devices"];
                    if (devices == null || devices.Count < 1) {
                        return ret;
                    }

                    ret.Devices = new Device[devices.Count];

                    for (var i = 0; i < devices.Count; i++) {
                        // A device field that is missing or can't be converted makes the cast
                        // throw, and the catch then turns the whole lookup into null.
                        ret.Devices[i] = new Device {
                            PrintedSerialNumber = (string)devices[i]["psn"],
                            DeviceType = (short)devices[i]["deviceType"],
                            OtpType = (int)devices[i]["otpType"],
                            OtpLength = (int)devices[i]["otpLength"],
                            Status = (short)devices[i]["deviceStatus"],
                            TokenID = (string)devices[i]["tokenID"],
                            ActivationStatus = (short)devices[i]["activationStatus"],
                            TokenAlias = (string)devices[i]["tokenAlias"]
                        };
                    }
                } else {
                    FormatSendRestRequestFailed(sBuff, EndPoint);
                    return null;
                }
            } catch (Exception ex) {
                _errorMsg = ex.Message;
                ErrorCode = AuthServerApiRestError;
                return null;
            }

            return ret;
        }
    }
}
