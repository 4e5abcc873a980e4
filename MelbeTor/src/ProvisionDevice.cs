using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace MelbeTor
{
    /// <summary>
    /// ProvisionDevice object is created by SyleLioClient GetDeviceProvisionData method
    /// Requests the provision data of a device from the SyleLio ProvisionDevice.aspx call
    /// Contains the device's provision details, empty where the device lacks a value
    /// </summary>
    public class ProvisionDevice
    {
        private string _mErrorMsg = string.Empty;

        public ProvisionDevice()
        {
            ErrorCode = 0;
        }

        public bool GetDeviceProvisionData(string authServerUrl, string authServerPartnerUserLoginName
            , string authServerPartnerUserPassword, string deviceId)
        {
            //Add query data
            StringBuilder PostData = new StringBuilder();
            // Null arguments are sent as empty values. URL-encoding keeps any '&' or '=' inside a
            // value from splitting the query.
            PostData.Append("PUL=" + HttpUtility.UrlEncode(authServerPartnerUserLoginName ?? string.Empty));
            PostData.Append("&PUP=" + HttpUtility.UrlEncode(authServerPartnerUserPassword ?? string.Empty));
            PostData.Append("&DID=" + HttpUtility.UrlEncode(deviceId ?? string.Empty));

            try
            {
                // The credentials and device id travel in the URL query of a GET, not in a request
                // body.
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(authServerUrl + "?" + PostData);
                req.Method = "GET";
                // GetResponse throws on network failures and on HTTP error statuses, and the catch
                // below turns that into code 9999.
                using (StreamReader sr = new StreamReader(req.GetResponse().GetResponseStream()))
                {
                    string[] arrResult = sr.ReadToEnd().Split('\n');
                    // Trailing newlines add empty parts. For example, four header lines and twelve
                    // values, each ending in '\n', followed by one more '\n', split into 18 parts,
                    // and four header lines alone split into 6.
                    if (arrResult.Length != 6 && arrResult.Length != 18)
                    {
                        ErrorCode = 9999;
                        ErrorMsg = "Invalid response. Only " + arrResult.Length.ToString() + " parameters";
                    }
                    else
                    {
                        // A code line that is not a number, or is outside the Int16 range, makes
                        // Convert throw, and the catch turns that into 9999.
                        ErrorCode = Convert.ToInt16(arrResult[2].ToString());
                        ErrorMsg = arrResult[3].ToString();

                        if (arrResult.Length == 18)
                        {
                            // Parts 4 to 15 are the values in a fixed order. Parts 16 and 17 are
                            // ignored.
                            PrintedSerialNumber = arrResult[4];
                            TokenAlias = arrResult[5];
                            SecretKey = arrResult[6];
                            SecretKeyOcraClient = arrResult[7];
                            SecretKeyOcraServer = arrResult[8];
                            OtpType = arrResult[9];
                            OtpLength = arrResult[10];
                            OtpWindowSize = arrResult[11];
                            StartingCounter = arrResult[12];
                            NextCounter = arrResult[13];
                            AuthServerUrl = arrResult[14];
                            Expiration = arrResult[15];
                        }
                    }
                    sr.Close();
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes code 9999 with the exception's own message.
                ErrorMsg = ex.Message;
                ErrorCode = 9999;
            }

            // A 6-part reply with code 0 returns true but leaves every detail empty.
            return ErrorCode == 0;
        }

        public string ErrorMsg
        {
            get { return _mErrorMsg; }
            set { _mErrorMsg = value; }
        }

        /// <summary>
        /// Stays 0 until GetDeviceProvisionData sets it.
        /// </summary>
        public Int16 ErrorCode { get; set; }

        public string PrintedSerialNumber { get; set; } = string.Empty;

        public string TokenAlias { get; set; } = string.Empty;

        public string SecretKey { get; set; } = string.Empty;

        public string SecretKeyOcraClient { get; set; } = string.Empty;

        public string SecretKeyOcraServer { get; set; } = string.Empty;

        /// <summary>
        /// The reply's numbers are kept as text, and no conversion or check is done here.
        /// </summary>
        public string OtpType { get; set; } = string.Empty;

        public string OtpLength { get; set; } = string.Empty;

        public string OtpWindowSize { get; set; } = string.Empty;

        public string StartingCounter { get; set; } = string.Empty;

        public string NextCounter { get; set; } = string.Empty;

        public string AuthServerUrl { get; set; } = string.Empty;

        public string Expiration { get; set; } = string.Empty;
    }
}
