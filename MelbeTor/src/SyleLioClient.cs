/*
 * Wraps an authentication server's page-based HTTP API. Each public method turns its arguments
 * into a URL-encoded query string, attaches it to a page under the caller's base URL and sends a
 * GET. Most methods split the reply body on newline characters and read it by position: element 2
 * is parsed as a numeric error code, element 3 is a message, and element 4 onward holds
 * call-specific data, chosen by how many elements came back. Every method except
 * GetDeviceProvisionData catches its own request and parsing exceptions and reports them as error
 * code 9999 with the exception text, so these methods return an error code instead of throwing.
 * The constructor changes a process-wide TLS setting, and because every method is an instance
 * method, that setting is in place before any request.
 */
using System;
using System.Net;
using System.IO;
using System.Text;
using System.Web;
using System.Security.Cryptography;

namespace MelbeTor
{
    /// <summary>
    /// Has no fields. Each call receives the server base URL and partner credentials as arguments,
    /// so one instance can talk to several servers and calls do not depend on each other's order.
    /// </summary>
    public class SyleLioClient
    {
        /// <summary>
        /// ServicePointManager.SecurityProtocol is static, so this assignment limits every
        /// HttpWebRequest made afterwards anywhere in the process to TLS 1.2 or 1.3, not just
        /// requests from this client.
        /// </summary>
        public SyleLioClient()
        {
            //Force TLS 1.2 and 1.3
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13;
        }

        /// <summary>
        /// Enrolls a company together with its first user and device type. A reply that splits into
        /// eight elements also returns an account login and password from elements 4 and 5. A
        /// six-element reply returns only the code and message, and any other count gives 9999. The
        /// partner login name and password are always the first two pairs of the query.
        /// </summary>
        public SyleLioClientResponseEnrollCompany EnrollCompany(string authServerUrl,
            string authServerPartnerLoginName, string authServerPartnerLoginPassword,
            string companyName, string companyDomain, string firstName, string lastName
            , string loginName, string email, string mobilePhone
            , DeviceType deviceType)
        {
            // The response object exists before the try so that the catch below can fill in the
            // same object that is returned.
            SyleLioClientResponseEnrollCompany enrollCompanyResponse = new SyleLioClientResponseEnrollCompany();

            //Add query data
            StringBuilder PostData = new StringBuilder();
            // UrlEncode escapes characters that would otherwise split the query. For example, a
            // password "a&b=c" is sent as "a%26b%3dc" and stays one value instead of creating a
            // new key.
            PostData.Append("PLN=" + HttpUtility.UrlEncode(authServerPartnerLoginName));
            PostData.Append("&PLP=" + HttpUtility.UrlEncode(authServerPartnerLoginPassword));

            //Setup default values
            string strFirstName = string.Empty;
            // Each optional field starts as an empty string and is replaced only by a non-empty
            // argument. Its key is therefore always sent, with an empty value when the argument is
            // null or empty.
            string strLastName = string.Empty;
            string strLoginName = string.Empty;
            string strEmail = string.Empty;
            string strMobile = string.Empty;
            string strCompanyName = string.Empty;
            string strcompanyDomain = string.Empty;

            //Build Parameters
            if (string.IsNullOrEmpty(companyName) == false)
            {
                strCompanyName = companyName;
            }
            // The keys follow a fixed order (CN, CDN, AFN, ALN, ULO, UEM, UCP, DT) after the
            // partner pair. Every key is present even when its value is empty.
            PostData.Append("&CN=" + HttpUtility.UrlEncode(strCompanyName));

            if (string.IsNullOrEmpty(companyDomain) == false)
            {
                strcompanyDomain = companyDomain;
            }
            PostData.Append("&CDN=" + HttpUtility.UrlEncode(strcompanyDomain));

            if (string.IsNullOrEmpty(firstName) == false)
            {
                strFirstName = firstName;
            }
            PostData.Append("&AFN=" + HttpUtility.UrlEncode(strFirstName));

            if (string.IsNullOrEmpty(lastName) == false)
            {
                strLastName = lastName;
            }
            PostData.Append("&ALN=" + HttpUtility.UrlEncode(strLastName));


            if (string.IsNullOrEmpty(loginName) == false)
            {
                strLoginName = loginName;
            }
            PostData.Append("&ULO=" + HttpUtility.UrlEncode(strLoginName));


            if (string.IsNullOrEmpty(email) == false)
            {
                strEmail = email;
            }
            PostData.Append("&UEM=" + HttpUtility.UrlEncode(strEmail));


            if (string.IsNullOrEmpty(mobilePhone) == false)
            {
                strMobile = mobilePhone;
            }
            PostData.Append("&UCP=" + HttpUtility.UrlEncode(strMobile));

            //Device Type
            string strDT = string.Empty;
            // Translates the enum into the single letter this page expects. A value outside the
            // six listed cases leaves strDT empty, and DT is then sent with no value. EnrollUser
            // sends the numeric enum value for its DT key instead, so the two pages receive
            // different encodings of the same type.
            if (deviceType == DeviceType.Blackberry)
            {
                strDT = "B";
            }
            else if (deviceType == DeviceType.Android)
            {
                strDT = "A";
            }
            else if (deviceType == DeviceType.Desktop)
            {
                strDT = "D";
            }
            else if (deviceType == DeviceType.Ios)
            {
                strDT = "I";
            }
            else if (deviceType == DeviceType.MobileSms)
            {
                strDT = "S";
            }
            else if (deviceType == DeviceType.MobileVoice)
            {
                strDT = "V";
            }

            // DT is not passed through UrlEncode because it can hold only one of the fixed letters
            // above or nothing.
            PostData.Append("&DT=" + strDT);

            //Create url
            if (string.IsNullOrEmpty(authServerUrl) == false && authServerUrl.Length > 0 && authServerUrl[authServerUrl.Length - 1] != '/')
            {
                // Adds a slash so the page name becomes its own path segment. For example, a base
                // of "x/auth" becomes "x/auth/" and then "x/auth/EnrollCompany.aspx". A null or
                // empty base is left as it is, giving the bare relative "EnrollCompany.aspx".
                // WebRequest.Create rejects that inside the try, and the call returns 9999.
                authServerUrl = authServerUrl + "/";
            }
            string url = authServerUrl + "EnrollCompany.aspx";

            try
            {
                // Concatenation calls ToString on the StringBuilder. Every parameter, including
                // the partner password, is carried in the URL, because the request is a GET with
                // no body.
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url + "?" + PostData);
                req.Method = "GET";
                // GetResponse throws WebException for connection failures and for error HTTP
                // statuses. Those cases reach the catch below, so only a successful reply is ever
                // read here.
                using (StreamReader sr = new StreamReader(req.GetResponse().GetResponseStream()))
                {
                    // Split keeps empty entries, so a trailing newline adds an element. For
                    // example, five lines each ending in '\n' split into six elements, and the
                    // last one is empty.
                    string[] arrResult = sr.ReadToEnd().Split('\n');
                    // Accepts only the two known shapes. Any other count becomes 9999, with the
                    // count in the message, and no element is read.
                    if (arrResult.Length != 6 && arrResult.Length != 8)
                    {
                        enrollCompanyResponse.ErrorCode = 9999;
                        enrollCompanyResponse.ErrorMsg = "Invalid response. Only " + arrResult.Length.ToString() + " parameters";
                    }
                    else
                    {
                        if (arrResult.Length == 6)
                        {
                            // Convert.ToInt16 throws on non-numeric text or on values outside
                            // -32768 to 32767. The outer catch turns that into 9999 with the
                            // conversion error text.
                            enrollCompanyResponse.ErrorCode = Convert.ToInt16(arrResult[2].ToString());
                            enrollCompanyResponse.ErrorMsg = arrResult[3].ToString();
                        }

                        if (arrResult.Length == 8)
                        {
                            enrollCompanyResponse.ErrorCode = Convert.ToInt16(arrResult[2].ToString());
                            enrollCompanyResponse.ErrorMsg = arrResult[3].ToString();

                            // These are set only in the eight-element form. After a six-element
                            // reply they keep whatever default the response type gives them.
                            enrollCompanyResponse.AccountLogin = arrResult[4].ToString();
                            enrollCompanyResponse.AccountPassword = arrResult[5].ToString();
                        }
                    }
                    sr.Close();
                }
            }
            catch (Exception ex)
            {
                // Replaces any code or message already set in the try with the exception text and
                // 9999, so a failure after partial parsing does not leave a mix of values.
                enrollCompanyResponse.ErrorMsg = ex.Message;
                enrollCompanyResponse.ErrorCode = 9999;
            }

            return enrollCompanyResponse;
        }

        /// <summary>
        /// Enrolls a user or, with onlyAddDevice, adds a device for a user. The request carries the
        /// user details, the device type, the OTP type, length and window, an optional PIN and
        /// device id, and a notification method. Only a reply that splits into exactly seven
        /// elements is read: its code, its message and the device id in element 4.
        /// </summary>
        public SyleLioClientResponseEnrollUser EnrollUser(string authServerUrl,
            string authServerPartnerLoginName, string authServerPartnerLoginPassword,
            string firstName, string lastName, string loginName, string loginPassword, string email, string mobilePhone,
            DeviceType deviceType, OtpType otpType, short otpLength, short otpWindow
            , string otpPin, string deviceId, bool onlyAddDevice
            , EnrollUserNotificationMethod notificationMethod)
        {
            // Created first so that both the parsing branches and the catch write into the object
            // that is returned.
            SyleLioClientResponseEnrollUser enrollResponse = new SyleLioClientResponseEnrollUser();

            //Add query data
            StringBuilder postData = new StringBuilder();
            postData.Append("PLN=" + HttpUtility.UrlEncode(authServerPartnerLoginName));
            postData.Append("&PLP=" + HttpUtility.UrlEncode(authServerPartnerLoginPassword));

            //Validate and add parameters
            string strFirstName = string.Empty;
            // The same empty-string defaulting as in EnrollCompany applies to every optional text
            // field. UFN, ULN, ULO, ULP, UEM, UCP, PWI and DID are therefore always sent, even
            // when empty.
            string strLastName = string.Empty;
            string strLoginName = string.Empty;
            string strLoginPassword = string.Empty;
            string strEmail = string.Empty;
            string strMobile = string.Empty;
            string strOtpPin = string.Empty;
            string strDeviceId = string.Empty;


            if (string.IsNullOrEmpty(firstName) == false)
            {
                strFirstName = firstName;
            }
            postData.Append("&UFN=" + HttpUtility.UrlEncode(strFirstName));

            if (string.IsNullOrEmpty(lastName) == false)
            {
                strLastName = lastName;
            }
            postData.Append("&ULN=" + HttpUtility.UrlEncode(strLastName));

            if (string.IsNullOrEmpty(loginName) == false)
            {
                strLoginName = loginName;
            }
            postData.Append("&ULO=" + HttpUtility.UrlEncode(strLoginName));

            if (string.IsNullOrEmpty(loginPassword) == false)
            {
                strLoginPassword = loginPassword;
            }
            postData.Append("&ULP=" + HttpUtility.UrlEncode(strLoginPassword));

            if (string.IsNullOrEmpty(email) == false)
            {
                strEmail = email;
            }
            postData.Append("&UEM=" + HttpUtility.UrlEncode(strEmail));

            if (string.IsNullOrEmpty(mobilePhone) == false)
            {
                strMobile = mobilePhone;
            }
            postData.Append("&UCP=" + HttpUtility.UrlEncode(strMobile));

            // The enum casts send the underlying integers, and otpLength and otpWindow are sent as
            // decimal numbers. For example, an otpLength of 6 goes as "PWL=6". Digits and a minus
            // sign need no escaping, so these values skip UrlEncode.
            postData.Append("&DT=" + ((int)deviceType).ToString());
            postData.Append("&PWT=" + ((int)otpType).ToString());
            postData.Append("&PWL=" + otpLength.ToString());
            postData.Append("&PWW=" + otpWindow.ToString());
            // OAD is added only when the flag is true. False is expressed by leaving the key out
            // entirely, not by sending 0.
            if (onlyAddDevice)
            {
                postData.Append("&OAD=1");
            }

            if (string.IsNullOrEmpty(otpPin) == false)
            {
                strOtpPin = otpPin;
            }
            postData.Append("&PWI=" + HttpUtility.UrlEncode(strOtpPin));

            if (string.IsNullOrEmpty(deviceId) == false)
            {
                strDeviceId = deviceId;
            }
            postData.Append("&DID=" + HttpUtility.UrlEncode(strDeviceId));

            // Enum ToString sends the member's name rather than its number. SendPush, by contrast,
            // sends its delivery method under the same ENM key as an integer.
            postData.Append("&ENM=" + HttpUtility.UrlEncode(notificationMethod.ToString()));

            //Create url
            if (string.IsNullOrEmpty(authServerUrl) == false && authServerUrl.Length > 0 && authServerUrl[authServerUrl.Length - 1] != '/')
            {
                // Same slash joining as in EnrollCompany. A null or empty base yields the relative
                // "EnrollUser.aspx", which fails in WebRequest.Create and is reported as 9999.
                authServerUrl = authServerUrl + "/";
            }
            string url = authServerUrl + "EnrollUser.aspx";

            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url + "?" + postData);
                req.Method = "GET";
                using (StreamReader sr = new StreamReader(req.GetResponse().GetResponseStream()))
                {
                    string[] arrResult = sr.ReadToEnd().Split('\n');
                    // The two checks on the element count are mutually exclusive, so exactly one
                    // of them applies. A seven-element reply is parsed, and any other count is
                    // reported as 9999 with the count in the message.
                    if (arrResult.Length != 7)
                    {
                        enrollResponse.ErrorCode = 9999;
                        enrollResponse.ErrorMsg = "Invalid response. Only " + arrResult.Length.ToString() + " parameters";
                    }
                    if (arrResult.Length == 7)
                    {
                        // A non-numeric or out-of-range code here throws. The catch then replaces
                        // the message and device id handling with 9999 and the exception text.
                        enrollResponse.ErrorCode = Convert.ToInt16(arrResult[2].ToString());
                        enrollResponse.ErrorMsg = arrResult[3].ToString();
                        enrollResponse.DeviceId = arrResult[4].ToString();
                    }
                    sr.Close();
                }
            }
            catch (Exception ex)
            {

                // The exception message becomes ErrorMsg, and the code is forced to 9999 whatever
                // was parsed before the failure.
                enrollResponse.ErrorMsg = ex.Message;
                enrollResponse.ErrorCode = 9999;
            }

            return enrollResponse;
        }

        /// <summary>
        /// Reads the server clock and sends no credentials or query. ServerTime is filled only from
        /// a seven-element reply whose element 4 parses as an Int64. A six-element reply is treated
        /// as a server error: its message in element 3 is kept, but the code is set to 9999 rather
        /// than parsed from element 2.
        /// </summary>
        public SyleLioClientResponseGetServerTime GetServerTime(string authServerUrl)
        {
            //Create url
            if (string.IsNullOrEmpty(authServerUrl) == false && authServerUrl.Length > 0 && authServerUrl[authServerUrl.Length - 1] != '/')
            {
                // Normalises the base here because this method builds its URL inline without a
                // separate url variable. A null base gives "GetSystemTime.aspx", which
                // WebRequest.Create rejects.
                authServerUrl = authServerUrl + "/";
            }

            SyleLioClientResponseGetServerTime timeResponse = new SyleLioClientResponseGetServerTime();
            // -1 means no time was obtained. Only a successful Int64 parse overwrites it, so it
            // survives every failure path below.
            timeResponse.ServerTime = -1;

            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(authServerUrl + "GetSystemTime.aspx");
                req.Method = "GET";
                using (StreamReader sr = new StreamReader(req.GetResponse().GetResponseStream()))
                {
                    string[] arrResult = sr.ReadToEnd().Split('\n');
                    // Six and seven are the only accepted counts. Anything else reports 9999 with
                    // the count, and ServerTime stays -1.
                    if (arrResult.Length != 6 && arrResult.Length != 7)
                    {
                        timeResponse.ErrorMsg = "Invalid response. Only " + arrResult.Length.ToString() + " parameters";
                        timeResponse.ErrorCode = 9999;
                    }
                    else
                    {
                        if (arrResult.Length == 6)
                        {
                            // In the six-element form the server's own code in element 2 is never
                            // read. Callers see 9999 together with the server's message.
                            timeResponse.ErrorMsg = arrResult[3].ToString();
                            timeResponse.ErrorCode = 9999;
                        }
                        else
                        {
                            // The inner try separates a malformed time value from connection
                            // failures. For example, element 4 holding "abc" yields "Invalid time
                            // [abc] received from server" instead of the outer "Cannot connect"
                            // text.
                            try
                            {
                                timeResponse.ServerTime = Convert.ToInt64(arrResult[4].ToString());
                                // ErrorCode is set to 0 explicitly because, in this method,
                                // success is decided by the time parsing rather than by the
                                // server's code in element 2.
                                timeResponse.ErrorCode = 0;
                            }
                            catch (Exception)
                            {
                                timeResponse.ErrorCode = 9999;
                                timeResponse.ErrorMsg = "Invalid time [" + arrResult[4].ToString() + "] received from server";
                            }

                        }
                    }
                    sr.Close();
                }
            }
            catch (Exception e)
            {
                // Any request or stream failure is prefixed with "Cannot connect to time server.
                // ERROR=", which distinguishes it from the parse failure message above.
                timeResponse.ErrorMsg = "Cannot connect to time server. ERROR=" + e.Message;
                timeResponse.ErrorCode = 9999;
            }

            return timeResponse;
        }

        /// <summary>
        /// Unlike the other calls, this one builds no query and parses no reply itself. It passes
        /// the full page URL, the user credentials and the device id to ProvisionDevice, then
        /// copies that object's ErrorCode and ErrorMsg. There is no try here, so any exception
        /// ProvisionDevice throws reaches the caller.
        /// </summary>
        public SyleLioClientResponseGetDeviceProvisionData GetDeviceProvisionData(string authServerUrl, string authServerPartnerUserLoginName
            , string authServerPartnerUserPassword, string deviceId)
        {
            //Create url
            if (string.IsNullOrEmpty(authServerUrl) == false && authServerUrl.Length > 0 && authServerUrl[authServerUrl.Length - 1] != '/')
            {
                authServerUrl = authServerUrl + "/";
            }
            // The page name is appended here because ProvisionDevice receives a complete endpoint
            // URL, not a base URL.
            authServerUrl = authServerUrl + "ProvisionDevice.aspx";

            ProvisionDevice objProv = new ProvisionDevice();
            bool bProvisionResult = objProv.GetDeviceProvisionData(authServerUrl, authServerPartnerUserLoginName, authServerPartnerUserPassword, deviceId);


            SyleLioClientResponseGetDeviceProvisionData responseProvisionData = new SyleLioClientResponseGetDeviceProvisionData();
            // The code and message are copied whether or not the call succeeded, so a failure
            // still returns the provisioning object's own error details.
            responseProvisionData.ErrorCode = objProv.ErrorCode;
            responseProvisionData.ErrorMsg = objProv.ErrorMsg;
            responseProvisionData.ProvisionDeviceData = null;

            if (bProvisionResult)
            {
                // The result exposes the ProvisionDevice instance itself, and only when its call
                // returned true. Otherwise ProvisionDeviceData stays null, and the copied code and
                // message describe the failure.
                responseProvisionData.ProvisionDeviceData = objProv;
            }

            return responseProvisionData;
        }

        /// <summary>
        /// Asks the server for a QR code for a partner user's device, with the device name sent as
        /// ACN. When the reply splits into seven elements, element 4 is returned as QrCodeUrl. A
        /// six-element reply carries only the code and message.
        /// </summary>
        public SyleLioClientResponseProvisionQrCode ProvisionQrCode(string authServerUrl,
             string authServerPartnerLoginName, string authServerPartnerLoginPassword,
             string authServerPartnerUserLoginName, string deviceName)
        {
            SyleLioClientResponseProvisionQrCode provisonQrCodeResponse = new SyleLioClientResponseProvisionQrCode();

            //Add query data
            StringBuilder PostData = new StringBuilder();
            PostData.Append("PLN=" + HttpUtility.UrlEncode(authServerPartnerLoginName));
            PostData.Append("&PLP=" + HttpUtility.UrlEncode(authServerPartnerLoginPassword));
            PostData.Append("&PUL=" + HttpUtility.UrlEncode(authServerPartnerUserLoginName));
            string strDeviceName = string.Empty;
            if (string.IsNullOrEmpty(deviceName) == false)
            {
                strDeviceName = deviceName;
            }
            // The device name gets the empty-string default, so ACN is always present. PUL is
            // encoded directly without that default.
            PostData.Append("&ACN=" + HttpUtility.UrlEncode(strDeviceName));

            //Create url
            if (string.IsNullOrEmpty(authServerUrl) == false && authServerUrl.Length > 0 && authServerUrl[authServerUrl.Length - 1] != '/')
            {
                authServerUrl = authServerUrl + "/";
            }
            string url = authServerUrl + "ProvisionQRCode.aspx";

            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url + "?" + PostData);
                req.Method = "GET";
                using (StreamReader sr = new StreamReader(req.GetResponse().GetResponseStream()))
                {
                    string[] arrResult = sr.ReadToEnd().Split('\n');
                    if (arrResult.Length != 6 && arrResult.Length != 7)
                    {
                        provisonQrCodeResponse.ErrorCode = 9999;
                        provisonQrCodeResponse.ErrorMsg = "Invalid response. Only " + arrResult.Length.ToString() + " parameters";
                    }
                    // The code and message are read from elements 2 and 3 whenever the reply has
                    // them. A reply with fewer than four elements throws IndexOutOfRangeException
                    // here, and the catch turns that into 9999.
                    provisonQrCodeResponse.ErrorCode = Convert.ToInt16(arrResult[2].ToString());
                    provisonQrCodeResponse.ErrorMsg = arrResult[3].ToString();
                    if (arrResult.Length == 7)
                    {
                        // QrCodeUrl is set only for seven elements. For six it keeps the response
                        // type's default.
                        provisonQrCodeResponse.QrCodeUrl = arrResult[4].ToString();
                    }
                    sr.Close();
                }
            }
            catch (Exception ex)
            {
                provisonQrCodeResponse.ErrorMsg = ex.Message;
                provisonQrCodeResponse.ErrorCode = 9999;
            }

            return provisonQrCodeResponse;
        }

        /// <summary>
        /// Validates an OTP for a partner user, optionally against a device's printed serial
        /// number. OCODES asks the server for offline codes and defaults to 0. A seven-element
        /// reply adds an OCRA server code from element 4, and an eight-element reply also adds
        /// offline codes from element 5.
        /// </summary>
        public SyleLioClientResponseValidate ValidateOtp(string authServerUrl
            , string authServerPartnerLoginName, string authServerPartnerLoginPassword
            , string authServerPartnerUserLoginName, string authOtp, string printedSerialNumber
            , short offlineCodes = 0)
        {
            SyleLioClientResponseValidate validateResponse = new SyleLioClientResponseValidate();

            //Add query data
            StringBuilder PostData = new StringBuilder();
            PostData.Append("PLN=" + HttpUtility.UrlEncode(authServerPartnerLoginName));
            PostData.Append("&PLP=" + HttpUtility.UrlEncode(authServerPartnerLoginPassword));
            PostData.Append("&PUL=" + HttpUtility.UrlEncode(authServerPartnerUserLoginName));
            // The short is sent as decimal text. For example, 0 goes as "OCODES=0", and the key is
            // always present because the parameter has a default.
            PostData.Append("&OCODES=" + HttpUtility.UrlEncode(offlineCodes.ToString()));

            string strPrintedSerialNumber = string.Empty;
            if (string.IsNullOrEmpty(printedSerialNumber) == false)
            {
                strPrintedSerialNumber = printedSerialNumber;
            }
            PostData.Append("&PS=" + HttpUtility.UrlEncode(strPrintedSerialNumber));

            string strAuthOtp = string.Empty;
            if (string.IsNullOrEmpty(authOtp) == false)
            {
                strAuthOtp = authOtp;
            }
            // The OTP is sent last, after PS. With the empty-string default, a missing OTP is
            // still sent as "O=".
            PostData.Append("&O=" + HttpUtility.UrlEncode(strAuthOtp));

            //Create url
            if (string.IsNullOrEmpty(authServerUrl) == false && authServerUrl.Length > 0 && authServerUrl[authServerUrl.Length - 1] != '/')
            {
                authServerUrl = authServerUrl + "/";
            }
            string url = authServerUrl + "ValidateOTP.aspx";

            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url + "?" + PostData);
                req.Method = "GET";
                using (StreamReader sr = new StreamReader(req.GetResponse().GetResponseStream()))
                {
                    string[] arrResult = sr.ReadToEnd().Split('\n');
                    if (arrResult.Length != 6 && arrResult.Length != 7 && arrResult.Length != 8)
                    {
                        validateResponse.ErrorCode = 9999;
                        validateResponse.ErrorMsg = "Invalid response. Only " + arrResult.Length.ToString() + " parameters";
                    }
                    // Code and message come from elements 2 and 3 whenever the reply is long
                    // enough to have them. A shorter reply throws, and the catch reports 9999.
                    validateResponse.ErrorCode = Convert.ToInt16(arrResult[2].ToString());
                    validateResponse.ErrorMsg = arrResult[3].ToString();
                    // With seven elements only OcraServerCode is filled, and with eight both
                    // OcraServerCode and OfflineCodes are. For six elements neither field is
                    // touched.
                    if (arrResult.Length > 6)
                    {
                        if (arrResult.Length >= 7)
                        {
                            validateResponse.OcraServerCode = arrResult[4].ToString();
                        }
                        if (arrResult.Length >= 8)
                        {
                            validateResponse.OfflineCodes = arrResult[5].ToString();
                        }
                    }
                    sr.Close();
                }
            }
            catch (Exception ex)
            {
                validateResponse.ErrorMsg = ex.Message;
                validateResponse.ErrorCode = 9999;
            }

            return validateResponse;
        }

        /// <summary>
        /// Looks up a partner user by login name. A seven-element reply returns element 4 unchanged
        /// as the Devices string, which this client does not split or interpret.
        /// </summary>
        public SyleLioClientResponseFindUser FindUser(string authServerUrl
            , string authServerPartnerLoginName, string authServerPartnerLoginPassword
            , string authServerPartnerUserLoginName)
        {
            SyleLioClientResponseFindUser findUserResponse = new SyleLioClientResponseFindUser();

            //Add query data
            StringBuilder PostData = new StringBuilder();
            PostData.Append("PLN=" + HttpUtility.UrlEncode(authServerPartnerLoginName));
            PostData.Append("&PLP=" + HttpUtility.UrlEncode(authServerPartnerLoginPassword));
            PostData.Append("&PUL=" + HttpUtility.UrlEncode(authServerPartnerUserLoginName));

            //Create url
            if (string.IsNullOrEmpty(authServerUrl) == false && authServerUrl.Length > 0 && authServerUrl[authServerUrl.Length - 1] != '/')
            {
                authServerUrl = authServerUrl + "/";
            }
            string url = authServerUrl + "FindUser.aspx";

            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url + "?" + PostData);
                req.Method = "GET";
                using (StreamReader sr = new StreamReader(req.GetResponse().GetResponseStream()))
                {
                    string[] arrResult = sr.ReadToEnd().Split('\n');
                    if (arrResult.Length != 6 && arrResult.Length != 7)
                    {
                        findUserResponse.ErrorCode = 9999;
                        findUserResponse.ErrorMsg = "Invalid response. Only " + arrResult.Length.ToString() + " parameters";
                    }
                    findUserResponse.ErrorCode = Convert.ToInt16(arrResult[2].ToString());
                    findUserResponse.ErrorMsg = arrResult[3].ToString();
                    // Devices is set only for a seven-element reply. A six-element reply leaves it
                    // at the response type's default, with the code and message telling the
                    // outcome.
                    if (arrResult.Length == 7)
                    {
                        findUserResponse.Devices = arrResult[4].ToString();
                    }
                    sr.Close();
                }
            }
            catch (Exception ex)
            {
                findUserResponse.ErrorMsg = ex.Message;
                findUserResponse.ErrorCode = 9999;
            }

            return findUserResponse;
        }

        /// <summary>
        /// Joins the base URL and page name with a single slash when the base lacks a trailing one.
        /// For a null or empty base it returns the literal "noauthserverurl" instead of a URL.
        /// WebRequest.Create then fails on that text as a relative URI, and the caller reports 9999
        /// with the exception message. SendPush is the only caller here; the other methods join
        /// inline.
        /// </summary>
        private string CreateEndpointUrl(String authServerUrl, String codebase)
        {
            if (String.IsNullOrEmpty(authServerUrl)) return "noauthserverurl";
            if (authServerUrl.Length == 0) return "noauthserverurl";
            if (authServerUrl[authServerUrl.Length - 1] != '/')
            {
                authServerUrl = authServerUrl + "/";
            }

            return authServerUrl + codebase;
        }

        /// <summary>
        /// Asks the server to push a message to a partner user by the chosen delivery method. The
        /// message can name an application, an account, a reason and an RP value, and can carry an
        /// alternate delivery location. A seven-element reply returns a push token from element 4.
        /// </summary>
        public SyleLioClientResponseSendPush SendPush(string authServerUrl,
            string authServerPartnerLoginName, string authServerPartnerLoginPassword,
            string authServerPartnerUserLoginName, String alternateDeliveryLocation, SendPushMessageDeliveryMethods deliveryMethod, String appName, String account, String reason, String rp)
        {
            SyleLioClientResponseSendPush sendPushResponse = new SyleLioClientResponseSendPush();
            //Add query data
            StringBuilder PostData = new StringBuilder();
            PostData.Append("PLN=" + HttpUtility.UrlEncode(authServerPartnerLoginName));
            PostData.Append("&PLP=" + HttpUtility.UrlEncode(authServerPartnerLoginPassword));
            PostData.Append("&PUL=" + HttpUtility.UrlEncode(authServerPartnerUserLoginName));
            // The delivery method is sent as its integer value under ENM. EnrollUser sends its
            // notification method under the same key as the enum member name.
            PostData.Append("&ENM=" + HttpUtility.UrlEncode(((int)deliveryMethod).ToString()));
            // ANM, ACC, RE and RP are encoded directly, without the empty-string defaulting the
            // other methods use. Each key is still always appended.
            PostData.Append("&ANM=" + HttpUtility.UrlEncode(appName));
            PostData.Append("&ACC=" + HttpUtility.UrlEncode(account));
            PostData.Append("&RE=" + HttpUtility.UrlEncode(reason));
            PostData.Append("&RP=" + HttpUtility.UrlEncode(rp));

            // The helper replaces the inline slash-joining used elsewhere, so a missing base URL
            // produces the "noauthserverurl" text rather than the bare page name.
            string url = CreateEndpointUrl(authServerUrl, "SendPush.aspx");

            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url + "?" + PostData);
                req.Method = "GET";
                using (StreamReader sr = new StreamReader(req.GetResponse().GetResponseStream()))
                {
                    string[] arrResult = sr.ReadToEnd().Split('\n');
                    if (arrResult.Length != 6 && arrResult.Length != 7)
                    {
                        sendPushResponse.ErrorCode = 9999;
                        sendPushResponse.ErrorMsg = "Invalid response. Only " + arrResult.Length.ToString() + " parameters";
                    }
                    sendPushResponse.ErrorCode = Convert.ToInt16(arrResult[2].ToString());
                    sendPushResponse.ErrorMsg = arrResult[3].ToString();
                    if (arrResult.Length == 7)
                    {
                        // PushToken is filled only for a seven-element reply. A six-element reply
                        // carries just the code and message.
                        sendPushResponse.PushToken = arrResult[4].ToString();
                    }
                    sr.Close();
                }
            }
            catch (Exception ex)
            {
                sendPushResponse.ErrorMsg = ex.Message;
                sendPushResponse.ErrorCode = 9999;
            }

            return sendPushResponse;
        }

        /// <summary>
        /// Creates a transaction for a partner user, with a message text, a reference code and
        /// flags for SMS and email notification. A seven-element reply returns an approval code
        /// from element 4. UpdateTransactionStatus sends an approval code and reference code under
        /// APC and RC.
        /// </summary>
        public SyleLioClientResponseCreateUserTransaction CreateUserTransaction(string authServerUrl,
            string authServerPartnerLoginName, string authServerPartnerLoginPassword,
            string authServerPartnerUserLoginName,
            string transactionMessage, string referenceCode, bool bPushSms, bool bPushEmail)
        {
            SyleLioClientResponseCreateUserTransaction createUserTransactionResponse = new SyleLioClientResponseCreateUserTransaction();

            #region Create Data Structure for Transaction Creation API Call
            //Create data to send
            StringBuilder PostData = new StringBuilder();
            PostData.Append("PLN=" + HttpUtility.UrlEncode(authServerPartnerLoginName));
            PostData.Append("&PLP=" + HttpUtility.UrlEncode(authServerPartnerLoginPassword));
            PostData.Append("&PUL=" + HttpUtility.UrlEncode(authServerPartnerUserLoginName));
            string strTransactionMessage = string.Empty;
            if (string.IsNullOrEmpty(transactionMessage) == false)
            {
                strTransactionMessage = transactionMessage;
            }
            PostData.Append("&TM=" + HttpUtility.UrlEncode(strTransactionMessage));
            string strReferenceCode = string.Empty;
            if (string.IsNullOrEmpty(referenceCode) == false)
            {
                strReferenceCode = referenceCode;
            }
            PostData.Append("&RC=" + HttpUtility.UrlEncode(strReferenceCode));
            // Booleans travel as the text "1" or "0". UrlEncode leaves digits unchanged, so the
            // call does not alter them.
            string strPSMS = "0";
            if (bPushSms)
            {
                strPSMS = "1";
            }
            PostData.Append("&PSMS=" + HttpUtility.UrlEncode(strPSMS));
            string strPEML = "0";
            if (bPushEmail)
            {
                strPEML = "1";
            }
            PostData.Append("&PEML=" + HttpUtility.UrlEncode(strPEML));
            #endregion

            #region Create Endpoint URL
            //Create url
            if (string.IsNullOrEmpty(authServerUrl) == false && authServerUrl.Length > 0 && authServerUrl[authServerUrl.Length - 1] != '/')
            {
                authServerUrl = authServerUrl + "/";
            }
            string url = authServerUrl + "CreateUserTransaction.aspx";
            #endregion

            #region Build Request
            try
            {
                //send request
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url + "?" + PostData);
                req.Method = "GET";
                using (StreamReader sr = new StreamReader(req.GetResponse().GetResponseStream()))
                {
                    string[] arrResult = sr.ReadToEnd().Split('\n');
                    if (arrResult.Length != 6 && arrResult.Length != 7)
                    {
                        createUserTransactionResponse.ErrorCode = 9999;
                        createUserTransactionResponse.ErrorMsg = "Invalid response. Only " + arrResult.Length.ToString() + " parameters";
                    }
                    createUserTransactionResponse.ErrorCode = Convert.ToInt16(arrResult[2].ToString());
                    createUserTransactionResponse.ErrorMsg = arrResult[3].ToString();
                    if (arrResult.Length == 7)
                    {
                        // ApprovalCode is set only when the reply has seven elements. A
                        // six-element reply leaves it at the response type's default.
                        createUserTransactionResponse.ApprovalCode = arrResult[4].ToString();
                    }
                    sr.Close();
                }
            }
            catch (Exception ex)
            {
                createUserTransactionResponse.ErrorMsg = ex.Message;
                createUserTransactionResponse.ErrorCode = 9999;
            }
            #endregion

            return createUserTransactionResponse;
        }

        /// <summary>
        /// Reports a decision on a transaction. APC and RC identify it, APT is "1" when approv is
        /// true and "0" otherwise, and PSMS and PEML choose the notification channels. The reply
        /// carries only a code and message, so a plain SyleLioClientResponse is returned and six
        /// elements is the only accepted count.
        /// </summary>
        public SyleLioClientResponse UpdateTransactionStatus(string authServerUrl,
            string authServerPartnerLoginName, string authServerPartnerLoginPassword,
            string authServerPartnerUserLoginName,
            string approvalCode, string referenceCode, bool bPushSms, bool bPushEmail,
            bool approv)
        {
            SyleLioClientResponse updateTransactionStatusResponse = new SyleLioClientResponse();

            #region Create Data Structure for Transaction Status API Call
            //Create data to send
            StringBuilder PostData = new StringBuilder();
            PostData.Append("PLN=" + HttpUtility.UrlEncode(authServerPartnerLoginName));
            PostData.Append("&PLP=" + HttpUtility.UrlEncode(authServerPartnerLoginPassword));
            PostData.Append("&PUL=" + HttpUtility.UrlEncode(authServerPartnerUserLoginName));
            string strapprovalCode = string.Empty;
            if (string.IsNullOrEmpty(approvalCode) == false)
            {
                strapprovalCode = approvalCode;
            }
            PostData.Append("&APC=" + HttpUtility.UrlEncode(strapprovalCode));
            string strReferenceCode = string.Empty;
            if (string.IsNullOrEmpty(referenceCode) == false)
            {
                strReferenceCode = referenceCode;
            }
            PostData.Append("&RC=" + HttpUtility.UrlEncode(strReferenceCode));
            string strPSMS = "0";
            if (bPushSms)
            {
                strPSMS = "1";
            }
            PostData.Append("&PSMS=" + HttpUtility.UrlEncode(strPSMS));
            string strPEML = "0";
            if (bPushEmail)
            {
                strPEML = "1";
            }
            PostData.Append("&PEML=" + HttpUtility.UrlEncode(strPEML));
            // Approval is sent as "1", and rejection as "0" rather than by omitting the key,
            // unlike OAD in EnrollUser.
            string strApprove = "0";
            if (approv)
            {
                strApprove = "1";
            }
            PostData.Append("&APT=" + HttpUtility.UrlEncode(strApprove));
            #endregion

            #region Create Endpoint URL
            //Create url
            if (string.IsNullOrEmpty(authServerUrl) == false && authServerUrl.Length > 0 && authServerUrl[authServerUrl.Length - 1] != '/')
            {
                authServerUrl = authServerUrl + "/";
            }
            string url = authServerUrl + "UpdateTransactionStatus.aspx";
            #endregion

            #region Build Request
            try
            {
                //send request
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url + "?" + PostData);
                req.Method = "GET";
                using (StreamReader sr = new StreamReader(req.GetResponse().GetResponseStream()))
                {
                    string[] arrResult = sr.ReadToEnd().Split('\n');
                    if (arrResult.Length != 6)
                    {
                        updateTransactionStatusResponse.ErrorCode = 9999;
                        updateTransactionStatusResponse.ErrorMsg = "Invalid response. Only " + arrResult.Length.ToString() + " parameters";
                    }
                    // Only the code and message are taken from the reply. A reply too short to
                    // hold element 3 throws, and the catch reports 9999.
                    updateTransactionStatusResponse.ErrorCode = Convert.ToInt16(arrResult[2].ToString());
                    updateTransactionStatusResponse.ErrorMsg = arrResult[3].ToString();
                    sr.Close();
                }
            }
            catch (Exception ex)
            {
                updateTransactionStatusResponse.ErrorMsg = ex.Message;
                updateTransactionStatusResponse.ErrorCode = 9999;
            }
            #endregion

            return updateTransactionStatusResponse;
        }



        /// <summary>
        /// Requests a server challenge for a partner user's device, identified by its printed
        /// serial number sent as PS. A seven-element reply returns the challenge in element 4 as
        /// OcraServerCode, the same field name ValidateOtp fills from its own reply.
        /// </summary>
        public SyleLioClientResponseCreateServerChallenge CreateServerChallenge(string authServerUrl,
            string authServerPartnerLoginName, string authServerPartnerLoginPassword,
            string authServerPartnerUserLoginName, string printedSerialNumber)
        {
            SyleLioClientResponseCreateServerChallenge createServerCLResponse = new SyleLioClientResponseCreateServerChallenge();

            #region Create Data Structure for Server Challenge API Call
            //Create data to send
            StringBuilder PostData = new StringBuilder();
            PostData.Append("PLN=" + HttpUtility.UrlEncode(authServerPartnerLoginName));
            PostData.Append("&PLP=" + HttpUtility.UrlEncode(authServerPartnerLoginPassword));
            PostData.Append("&PUL=" + HttpUtility.UrlEncode(authServerPartnerUserLoginName));
            string strPs = string.Empty;
            if (string.IsNullOrEmpty(printedSerialNumber) == false)
            {
                strPs = printedSerialNumber;
            }
            // PS always appears, empty when no serial number is given, so the server always
            // receives the key.
            PostData.Append("&PS=" + HttpUtility.UrlEncode(strPs));
            #endregion

            #region Create Endpoint URL
            //Create url
            if (string.IsNullOrEmpty(authServerUrl) == false && authServerUrl.Length > 0 && authServerUrl[authServerUrl.Length - 1] != '/')
            {
                authServerUrl = authServerUrl + "/";
            }
            string url = authServerUrl + "CreateServerChallenge.aspx";
            #endregion

            #region Build Request
            try
            {
                //send request
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url + "?" + PostData);
                req.Method = "GET";
                using (StreamReader sr = new StreamReader(req.GetResponse().GetResponseStream()))
                {
                    string[] arrResult = sr.ReadToEnd().Split('\n');
                    if (arrResult.Length != 6 && arrResult.Length != 7)
                    {
                        createServerCLResponse.ErrorCode = 9999;
                        createServerCLResponse.ErrorMsg = "Invalid response. Only " + arrResult.Length.ToString() + " parameters";
                    }
                    createServerCLResponse.ErrorCode = Convert.ToInt16(arrResult[2].ToString());
                    createServerCLResponse.ErrorMsg = arrResult[3].ToString();
                    if (arrResult.Length == 7)
                    {
                        // OcraServerCode is filled only for a seven-element reply. A six-element
                        // reply carries just the server's code and message.
                        createServerCLResponse.OcraServerCode = arrResult[4].ToString();
                    }
                    sr.Close();
                }
            }
            catch (Exception ex)
            {
                createServerCLResponse.ErrorMsg = ex.Message;
                createServerCLResponse.ErrorCode = 9999;
            }
            #endregion

            return createServerCLResponse;
        }

        /// <summary>
        /// Activates a user's device by sending two OTP values, O1 and O2, together with the
        /// printed serial number. The reply carries only a code and message, and six elements is
        /// the only accepted count.
        /// </summary>
        public SyleLioClientResponse ActivateDevice(string authServerUrl,
            string authServerPartnerLoginName, string authServerPartnerLoginPassword,
            string authServerPartnerUserLoginName, string otp1, string otp2, string printedSerialNumber)
        {
            SyleLioClientResponse activateDeviceResponse = new SyleLioClientResponse();

            #region Create Data Structure for Device Activation API Call
            //Create data to send
            StringBuilder PostData = new StringBuilder();
            PostData.Append("PLN=" + HttpUtility.UrlEncode(authServerPartnerLoginName));
            PostData.Append("&PLP=" + HttpUtility.UrlEncode(authServerPartnerLoginPassword));
            PostData.Append("&PUL=" + HttpUtility.UrlEncode(authServerPartnerUserLoginName));

            string strPs = string.Empty;
            if (string.IsNullOrEmpty(printedSerialNumber) == false)
            {
                strPs = printedSerialNumber;
            }
            PostData.Append("&PS=" + HttpUtility.UrlEncode(strPs));

            string strOtp1 = string.Empty;
            if (string.IsNullOrEmpty(otp1) == false)
            {
                strOtp1 = otp1;
            }
            string strOtp2 = string.Empty;
            if (string.IsNullOrEmpty(otp2) == false)
            {
                strOtp2 = otp2;
            }
            // O1 and O2 are appended after PS, and each gets the empty-string default, so both
            // keys are always present.
            PostData.Append("&O1=" + HttpUtility.UrlEncode(strOtp1));
            PostData.Append("&O2=" + HttpUtility.UrlEncode(strOtp2));
            #endregion

            #region Create Endpoint URL
            //Create url
            if (string.IsNullOrEmpty(authServerUrl) == false && authServerUrl.Length > 0 && authServerUrl[authServerUrl.Length - 1] != '/')
            {
                authServerUrl = authServerUrl + "/";
            }
            string url = authServerUrl + "ActivateDevice.aspx";
            #endregion

            #region Build Request
            try
            {
                //send request
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url + "?" + PostData);
                req.Method = "GET";
                using (StreamReader sr = new StreamReader(req.GetResponse().GetResponseStream()))
                {
                    string[] arrResult = sr.ReadToEnd().Split('\n');
                    if (arrResult.Length != 6)
                    {
                        activateDeviceResponse.ErrorCode = 9999;
                        activateDeviceResponse.ErrorMsg = "Invalid response. Only " + arrResult.Length.ToString() + " parameters";
                    }
                    // The code and message are taken from elements 2 and 3. A reply too short to
                    // contain them throws, and the catch turns it into 9999.
                    activateDeviceResponse.ErrorCode = Convert.ToInt16(arrResult[2].ToString());
                    activateDeviceResponse.ErrorMsg = arrResult[3].ToString();
                    sr.Close();
                }
            }
            catch (Exception ex)
            {
                activateDeviceResponse.ErrorMsg = ex.Message;
                activateDeviceResponse.ErrorCode = 9999;
            }
            #endregion

            return activateDeviceResponse;
        }

        /// <summary>
        /// Sends the same query as ActivateDevice (PS, O1 and O2 after the partner and user login)
        /// but to SynchronizeDevice.aspx. It also accepts only a six-element reply and returns only
        /// a code and message.
        /// </summary>
        public SyleLioClientResponse SynchronizeDevice(string authServerUrl,
            string authServerPartnerLoginName, string authServerPartnerLoginPassword,
            string authServerPartnerUserLoginName, string otp1, string otp2, string printedSerialNumber)
        {
            SyleLioClientResponse synchronizeDeviceResponse = new SyleLioClientResponse();

            #region Create Data Structure for Device Synchronization API Call
            //Create data to send
            StringBuilder PostData = new StringBuilder();
            PostData.Append("PLN=" + HttpUtility.UrlEncode(authServerPartnerLoginName));
            PostData.Append("&PLP=" + HttpUtility.UrlEncode(authServerPartnerLoginPassword));
            PostData.Append("&PUL=" + HttpUtility.UrlEncode(authServerPartnerUserLoginName));

            string strPs = string.Empty;
            if (string.IsNullOrEmpty(printedSerialNumber) == false)
            {
                strPs = printedSerialNumber;
            }
            PostData.Append("&PS=" + HttpUtility.UrlEncode(strPs));

            string strOtp1 = string.Empty;
            if (string.IsNullOrEmpty(otp1) == false)
            {
                strOtp1 = otp1;
            }
            string strOtp2 = string.Empty;
            if (string.IsNullOrEmpty(otp2) == false)
            {
                strOtp2 = otp2;
            }
            PostData.Append("&O1=" + HttpUtility.UrlEncode(strOtp1));
            PostData.Append("&O2=" + HttpUtility.UrlEncode(strOtp2));
            #endregion

            #region Create Endpoint URL
            //Create url
            if (string.IsNullOrEmpty(authServerUrl) == false && authServerUrl.Length > 0 && authServerUrl[authServerUrl.Length - 1] != '/')
            {
                authServerUrl = authServerUrl + "/";
            }
            // The page name is the only difference from ActivateDevice, so changing the query for
            // one of them does not change the other.
            string url = authServerUrl + "SynchronizeDevice.aspx";
            #endregion

            #region Build Request
            try
            {
                //send request
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url + "?" + PostData);
                req.Method = "GET";
                using (StreamReader sr = new StreamReader(req.GetResponse().GetResponseStream()))
                {
                    string[] arrResult = sr.ReadToEnd().Split('\n');
                    if (arrResult.Length != 6)
                    {
                        synchronizeDeviceResponse.ErrorCode = 9999;
                        synchronizeDeviceResponse.ErrorMsg = "Invalid response. Only " + arrResult.Length.ToString() + " parameters";
                    }
                    // As in ActivateDevice, only elements 2 and 3 are used. A non-numeric code or
                    // a short reply ends in the catch with 9999.
                    synchronizeDeviceResponse.ErrorCode = Convert.ToInt16(arrResult[2].ToString());
                    synchronizeDeviceResponse.ErrorMsg = arrResult[3].ToString();
                    sr.Close();
                }
            }
            catch (Exception ex)
            {
                synchronizeDeviceResponse.ErrorMsg = ex.Message;
                synchronizeDeviceResponse.ErrorCode = 9999;
            }
            #endregion

            return synchronizeDeviceResponse;
        }
    }//class
}//namespace
