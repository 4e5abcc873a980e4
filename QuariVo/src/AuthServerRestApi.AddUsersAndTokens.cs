/*
 * Builds JSON request bodies by hand for an authentication server and posts each one to EndPoint
 * with SendRestJson. The operations are adding OATH and U2F devices, adding users, changing a
 * password and checking a mobile session token. Every method follows the same path: open a
 * StringBuilder with "{", append the account fields through AddServerAccountInfo, add a "type"
 * naming the operation plus its own fields, close with "}", write a trace entry, send, then parse
 * the reply into a dynamic object for GetReponseCode, whose result is returned. A failed send goes
 * to FormatSendRestRequestFailed and returns false. All methods except ChangeUserPassword catch
 * exceptions into the shared _errorMsg and ErrorCode.
 */
using System;
using System.Net;
using System.Web;
using System.Text;
using Newtonsoft.Json;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;


namespace QuariVo
{
    public partial class AuthServerRestApi
    {
        /// <summary>
        /// Registers an OATH device for username without a serial number, PIN or secret, unlike
        /// AddOathTokenEx. Short parameters are sent as JSON strings through ToString, so a
        /// windowSize of 3 becomes "3". usage and auth are sent as integer properties taken from
        /// their enum values. Returns true only when the send succeeds and GetReponseCode accepts
        /// the reply.
        /// </summary>
        public bool AddOathToken( string username, short deviceType, short otpType, short windowSize, short timeDrift, Constants.DeviceUsage usage, Constants.DevicePushAuthentication auth,  Constants.NotificationTransport notification )
        {
            // Stays false when the send fails, so the caller gets false along with whatever
            // FormatSendRestRequestFailed recorded.
            bool bOk = false;

            try
            {
                StringBuilder request = new StringBuilder();
                request.Append( "{" );
                // Account fields go right after the opening brace and before "type"; every request
                // in this file begins this way.
                AddServerAccountInfo( request );
                request.Append( CreateJsonStringProperty( "type", "add_oath_device", false ) );
                request.Append( CreateJsonStringProperty( "username", username, false ) );
                request.Append( CreateJsonStringProperty( "timeDrift", timeDrift.ToString(), false ) );
                request.Append( CreateJsonStringProperty( "deviceType", deviceType.ToString(), false ) );
                request.Append( CreateJsonIntProperty( "mobileUsage", (int)usage, false ) );
                request.Append( CreateJsonIntProperty( "mobileAuth", (int)auth, false ) );
                request.Append( CreateJsonStringProperty( "windowSize", windowSize.ToString(), false ) );
                // Enum ToString yields the member name rather than its number, so the server
                // receives the notification method as text. A value outside the enum's defined
                // members would print as digits.
                request.Append( CreateJsonStringProperty( "notificationMethod", notification.ToString(), false ) );
                // Only the final property passes true and every earlier one passes false. A new
                // field belongs above this line with false, so this stays the one closing
                // property.
                request.Append( CreateJsonStringProperty( "OtpType", otpType.ToString(), true ) );
                request.Append( "}" );
                
                // The trace receives the whole request body, including whatever
                // AddServerAccountInfo appended.
                WriteTraceFile( username, "[AuthServerRestApi] Request: {0}", request );
                
                string response;
                if ( SendRestJson( request.ToString(), out response, EndPoint ) )
                {
                    // The reply is parsed into a dynamic object, so a missing or mistyped field
                    // only shows up inside GetReponseCode. Any exception raised there lands in the
                    // catch below.
                    dynamic jsonObj = JsonConvert.DeserializeObject<dynamic>( response );
                    bOk = GetReponseCode( jsonObj, username );
                }
                else FormatSendRestRequestFailed( response, EndPoint );
            }
            catch ( Exception ex )
            {
                // Exceptions from building, sending, parsing or reading the reply end here. The
                // message goes to _errorMsg, ErrorCode is set to AuthServerApiRestError, and false
                // is returned without reaching the final return of bOk.
                _errorMsg = ex.Message;
                ErrorCode = AuthServerApiRestError;
                return false;
            }
            return bOk;
        }

        /// <summary>
        /// Sends the same "add_oath_device" request as AddOathToken plus psn, OtpPin and
        /// secretKeyHex, for a device whose serial, PIN and hex key the caller supplies. These
        /// strings go to CreateJsonStringProperty as given; no hex or length check is made in this
        /// method.
        /// </summary>
        public bool AddOathTokenEx( string username, string printedSerialNumber, string pin, string secretKeyHex, short deviceType, short otpType, short windowSize, short timeDrift, Constants.DeviceUsage usage, Constants.DevicePushAuthentication auth, Constants.NotificationTransport notification )
        {
            bool bOk = false;

            try
            {
                StringBuilder request = new StringBuilder();
                request.Append( "{" );
                AddServerAccountInfo( request );
                request.Append( CreateJsonStringProperty( "type", "add_oath_device", false ) );
                request.Append( CreateJsonStringProperty( "username", username, false ) );
                request.Append( CreateJsonStringProperty( "psn", printedSerialNumber, false ) );
                request.Append( CreateJsonStringProperty( "OtpPin", pin, false ) );
                request.Append( CreateJsonStringProperty( "secretKeyHex", secretKeyHex, false ) );
                request.Append( CreateJsonStringProperty( "timeDrift", timeDrift.ToString(), false ) );
                request.Append( CreateJsonStringProperty( "deviceType", deviceType.ToString(), false ) );
                request.Append( CreateJsonIntProperty( "mobileUsage", (int)usage, false ) );
                request.Append( CreateJsonIntProperty( "mobileAuth", (int)auth, false ) );
                request.Append( CreateJsonStringProperty( "windowSize", windowSize.ToString(), false ) );
                request.Append( CreateJsonStringProperty( "notificationMethod", notification.ToString(), false ) );
                request.Append( CreateJsonStringProperty( "OtpType", otpType.ToString(), true ) );
                request.Append( "}" );

                // Only the username and the request type are traced, so the PIN and secret key in
                // the body are not written to the trace.
                WriteTraceFile( username, "[AuthServerRestApi] Request:{0}:{1}", username, "add_oath_device" );

                string response;
                if ( SendRestJson( request.ToString(), out response, EndPoint ) )
                {
                    dynamic jsonObj = JsonConvert.DeserializeObject<dynamic>( response );
                    bOk = GetReponseCode( jsonObj, username );
                }
                else FormatSendRestRequestFailed( response, EndPoint );
            }
            catch ( Exception ex )
            {
                _errorMsg = ex.Message;
                ErrorCode = AuthServerApiRestError;
                return false;
            }
            return bOk;
        }

        /// <summary>
        /// Registers a U2F device with deviceStatus fixed at "enabled" and timeDrift at "0".
        /// otpType is cast to int before ToString, so it travels as a number such as "2", while
        /// notification travels as its enum member name.
        /// </summary>
        public bool AddU2FToken( string username, short deviceType, Constants.NotificationTransport notification, Constants.OTPTypes otpType, string tokenName=null )
        {
            bool bOk = false;
            StringBuilder request = new StringBuilder();
            try
            {
                request.Append( "{" );
                AddServerAccountInfo( request );
                request.Append( CreateJsonStringProperty( "type", "add_u2f_device", false ) );
                request.Append( CreateJsonStringProperty( "username", username, false ) );
                request.Append( CreateJsonStringProperty( "deviceType", deviceType.ToString(), false ) );
                request.Append( CreateJsonStringProperty( "OtpType", ((int)otpType).ToString(), false ) );
                request.Append( CreateJsonStringProperty( "deviceStatus", "enabled", false ) );
                request.Append( CreateJsonStringProperty( "timeDrift", "0", false ) );
                // softTokenAlias is added only for a non-null, non-empty tokenName; null (the
                // default) or "" leaves the property out entirely.
                if (!String.IsNullOrEmpty(tokenName))
                {
                    request.Append(CreateJsonStringProperty("softTokenAlias", tokenName, false));
                }
                // notificationMethod comes last because it is the one property passed true. This
                // also keeps the optional alias above it regardless of whether the alias is
                // present.
                request.Append( CreateJsonStringProperty( "notificationMethod", notification.ToString(), true ) );
                request.Append( "}" );
                
                WriteTraceFile( username, "[AuthServerRestApi] Request: {0}", request );
                
                string response;
                if ( SendRestJson( request.ToString(), out response, EndPoint ) )
                {
                    dynamic jsonObj = JsonConvert.DeserializeObject<dynamic>( response );
                    bOk = GetReponseCode( jsonObj, username );
                }
                else FormatSendRestRequestFailed( response, EndPoint );
            }
            catch ( Exception ex )
            {
                _errorMsg = ex.Message;
                ErrorCode = AuthServerApiRestError;
                return false;
            }
            return bOk;
        }

        /// <summary>
        /// Uses the same fields in the same order as AddUser and differs only in the "add_u2f_user"
        /// type; the password goes in the body as pw.
        /// </summary>
        public bool AddU2FUser( string username, string pw, string firstName, string lastName, string email, string mobile, Constants.NotificationTransport notification )
        {
            bool bOk = false;
            StringBuilder request = new StringBuilder();
            try
            {
                request.Append( "{" );
                AddServerAccountInfo( request );
                request.Append( CreateJsonStringProperty( "type", "add_u2f_user", false ) );
                request.Append( CreateJsonStringProperty( "username", username, false ) );
                request.Append( CreateJsonStringProperty( "firstName", firstName, false ) );
                request.Append( CreateJsonStringProperty( "lastName", lastName, false ) );
                request.Append( CreateJsonStringProperty( "mobile", mobile, false ) );
                request.Append( CreateJsonStringProperty( "email", email, false ) );
                request.Append( CreateJsonStringProperty( "pw", pw, false ) );
                request.Append( CreateJsonStringProperty( "notificationMethod", notification.ToString(), true ) );
                request.Append( "}" );
                
                // Traces only the username and the type, so pw from the body is not included.
                WriteTraceFile( username, "[AuthServerRestApi] Request:{0}:{1}", username, "add_u2f_user" );
                
                string response;
                if ( SendRestJson( request.ToString(), out response, EndPoint ) )
                {
                    dynamic jsonObj = JsonConvert.DeserializeObject<dynamic>( response );
                    bOk = GetReponseCode( jsonObj, username );
                }
                else FormatSendRestRequestFailed( response, EndPoint );
            }
            catch ( Exception ex )
            {
                _errorMsg = ex.Message;
                ErrorCode = AuthServerApiRestError;
                return false;
            }
            return bOk;
        }

        /// <summary>
        /// Creates a user with name, contact details, password and notification method, following
        /// the same field order as AddU2FUser.
        /// </summary>
        public bool AddUser( string username, string pw, string firstName, string lastName, string email, string mobile,  Constants.NotificationTransport notification )
        {
            bool bOk = false;
            StringBuilder request = new StringBuilder();
            try
            {
                request.Append( "{" );
                AddServerAccountInfo( request );
                request.Append( CreateJsonStringProperty( "type", "add_user", false ) );
                request.Append( CreateJsonStringProperty( "username", username, false ) );
                request.Append( CreateJsonStringProperty( "firstName", firstName, false ) );
                request.Append( CreateJsonStringProperty( "lastName", lastName, false ) );
                request.Append( CreateJsonStringProperty( "mobile", mobile, false ) );
                request.Append( CreateJsonStringProperty( "email", email, false ) );
                request.Append( CreateJsonStringProperty( "pw", pw, false ) );
                request.Append( CreateJsonStringProperty( "notificationMethod", notification.ToString(), true ) );
                request.Append( "}" );
                
                WriteTraceFile( username, "[AuthServerRestApi] Request:{0}:{1}", username, "add_user" );
                
                string response;
                if ( SendRestJson( request.ToString(), out response, EndPoint ) )
                {
                    dynamic jsonObj = JsonConvert.DeserializeObject<dynamic>( response );
                    bOk = GetReponseCode( jsonObj, username );
                }
                else FormatSendRestRequestFailed( response, EndPoint );
            }
            catch ( Exception ex )
            {
                _errorMsg = ex.Message;
                ErrorCode = AuthServerApiRestError;
                return false;
            }
            return bOk;
        }
        
        /// <summary>
        /// Sends the new password together with the sender address, sender name, subject and body
        /// of an email, plus the directory as an integer that defaults to SyleLio. The html flag
        /// maps true to "1" and false to "0". There is no try/catch here, so an exception while
        /// building, sending or parsing reaches the caller, and this method itself does not set
        /// _errorMsg or ErrorCode for it.
        /// </summary>
        public bool ChangeUserPassword( string username, string newPassword, string fromEmailAddress, string fromEmailName, string emailSubject, string emailBody, bool html, Constants.AuthenticationDirectory authenticationDirectory = Constants.AuthenticationDirectory.SyleLio )
        {
            bool bOk = false;

            StringBuilder request = new StringBuilder();
            request.Append( "{" );
            AddServerAccountInfo( request );
            request.Append( CreateJsonStringProperty( "type", "change_user_password", false ) );
            request.Append( CreateJsonStringProperty( "username", username, false ) );
            request.Append( CreateJsonStringProperty( "pw", newPassword, false ) );
            request.Append( CreateJsonStringProperty( "fromEmailName", fromEmailName, false ) );
            request.Append( CreateJsonStringProperty( "fromEmailAddress", fromEmailAddress, false ) );
            request.Append( CreateJsonStringProperty( "emailSubject", emailSubject, false ) );
            request.Append( CreateJsonStringProperty( "emailBody", emailBody, false ) );
            request.Append( CreateJsonStringProperty( "html", html ? "1" : "0", false ) );
            // directory is the final property, so it is the one passed true.
            request.Append( CreateJsonIntProperty( "directory", (int)authenticationDirectory, true ) );
            request.Append( "}" );

            // An empty string is passed as the first trace argument instead of the username; the
            // username still appears among the message arguments.
            WriteTraceFile( "", "[AuthServerRestApi] Request:{0}:{1}", username, "change_user_password" );

            string response;
            if ( SendRestJson( request.ToString(), out response, EndPoint ) )
            {
                dynamic jsonObj = JsonConvert.DeserializeObject<dynamic>( response );
                // A fixed label is passed to GetReponseCode here in place of the username that the
                // add methods pass.
                bOk = GetReponseCode( jsonObj, "password_recovery_change_password" );
            }
            else FormatSendRestRequestFailed( response, EndPoint );

            return bOk;
        }
        
        /// <summary>
        /// Asks the server whether sessionToken is valid. A true result means the send succeeded
        /// and GetReponseCode accepted the reply under the "is_session_token_valid" label, which
        /// also serves as the trace's first argument.
        /// </summary>
        public bool CheckMobileSessionToken( string sessionToken )
        {
            bool bOk = false;
            
            StringBuilder request = new StringBuilder();
            try
            {
                request.Append( "{" );
                AddServerAccountInfo( request );
                request.Append( CreateJsonStringProperty( "type", "is_session_token_valid", false ) );
                // The token is the only field after "type", so it is also the property passed
                // true.
                request.Append( CreateJsonStringProperty( "sessionToken", sessionToken, true ) );
                request.Append( "}" );
                
                // The whole request is traced, including the session token and the account fields.
                WriteTraceFile( "is_session_token_valid", "[AuthServerRestApi] Request: {0}", request );
                
                string response;
                if ( SendRestJson( request.ToString(), out response, EndPoint ) )
                {
                    dynamic jsonObj = JsonConvert.DeserializeObject<dynamic>( response );
                    // Unlike the add methods, which pass username, this call passes the operation
                    // name as GetReponseCode's second argument.
                    bOk = GetReponseCode( jsonObj, "is_session_token_valid" );
                }
                else FormatSendRestRequestFailed( response, EndPoint );
            }
            catch ( Exception ex )
            {
                _errorMsg = ex.Message;
                ErrorCode = AuthServerApiRestError;
                return false;
            }
            return bOk;
        }
    }
}
