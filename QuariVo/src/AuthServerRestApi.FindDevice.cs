/*
 * Looks up a device on the auth server in one of two ways. The first builds a find_device JSON
 * request from the printed serial number and token ID, posts it and maps the reply into a Device.
 * The second loads the user and picks that user's first device of a given type. Both return null
 * rather than a device when the lookup fails.
 */
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace QuariVo
{
    public partial class AuthServerRestApi
    {
        #region Auth Server functions added for Radius proxy

        public Device FindDeviceByTokenId(string printedSerialNumber, string tokenId)
        {
            var requestBody = new StringBuilder();
            Device device = null;

            try
            {
                requestBody.Append("{"); // Start Json
                AddServerAccountInfo(requestBody);

                requestBody.Append(CreateJsonStringProperty("type", "find_device", false));
                requestBody.Append(CreateJsonStringProperty("psn", printedSerialNumber, false));
                // Only this final property passes true, and the order of these calls sets the key
                // order in the request body.
                requestBody.Append(CreateJsonStringProperty("tokenID", tokenId, true));
                requestBody.Append("}"); // End Json

                WriteTraceFile("find_device", "[AuthServerRestApi] Request: {0}", requestBody);

                string responseString;
                if (!SendRestJson(requestBody.ToString(), out responseString, EndPoint))
                {
                    FormatSendRestRequestFailed(responseString, EndPoint);
                    return null;
                }

                // Numeric fields below are cast directly, so a missing or non-numeric value throws
                // and the catch makes the method return null.
                dynamic jsonResult = JsonConvert.DeserializeObject<object>(responseString);

                if (GetReponseCode(jsonResult, "find_device"))
                {
                    device = new Device
                    {
                        PrintedSerialNumber = (string)jsonResult["psn"],
                        DeviceType = (short)jsonResult["deviceType"],
                        OtpType = (int)jsonResult["otpType"],
                        Status = (short)jsonResult["deviceStatus"],
                        TokenID = (string)jsonResult["tokenID"],
                        Username = (string)jsonResult["username"],
                        Email = (string)jsonResult["email"],
                        ActivationStatus = (short)jsonResult["activationStatus"],
                        TokenAlias = (string)jsonResult["tokenAlias"]
                    };
                }
            }
            catch (Exception e)
            {
                // Records the failure in the shared error fields, overwriting earlier values, and
                // device stays null.
                _errorMsg = e.Message;
                ErrorCode = AuthServerApiRestError;
            }

            return device;
        }


        public Device FindDeviceByType(string username, int devType)
        {
            User user = FindUser(username);

            // An unknown user or no device of that type both give null, and if several devices
            // match, the first in the list wins.
            return user?.Devices.FirstOrDefault(d => d.DeviceType == devType);
        }
        #endregion
    }
}
