/*
 * Builds JSON requests by hand for OTP, device and user operations, sends them to a REST server
 * and reports the outcome as a bool. Each public request method opens a brace, lets
 * AddServerAccountInfo add account credentials, then appends a type field and the request fields
 * through CreateJsonStringProperty. Only the last property appended is passed true. It closes the
 * brace, traces the request type, posts the text to EndPoint with SendRestJson, and hands the
 * parsed reply to GetReponseCode. When the send fails, FormatSendRestRequestFailed gets the
 * response text and the method returns false. Any exception sets _errorMsg and ErrorCode and
 * returns false.
 */
using Newtonsoft.Json;
using System;
using System.Text;
using System.Web;
using static QuariVo.Constants;
using System.Security.Cryptography;
using System.Web.Configuration;
using SoltaVex.Logger;

namespace QuariVo
{
	public partial class AuthServerRestApi
	{
		#region PublicMethods
		public bool SyncOtp(string username, string otp1, string otp2, int syncSize, string printedSerialNumber)
		{
			// Stays false unless a reply is received and GetReponseCode accepts it, so the
			// send-failure branch returns false.
			bool isOtpSynced = false;

			StringBuilder sb = new StringBuilder();
			try
			{
				sb.Append("{");
				AddServerAccountInfo(sb);

				sb.Append(CreateJsonStringProperty("type", "sync_oath_device", false));
				sb.Append(CreateJsonStringProperty("username", username, false));
				sb.Append(CreateJsonStringProperty("otp1", otp1, false));
				sb.Append(CreateJsonStringProperty("otp2", otp2, false));
				sb.Append(CreateJsonStringProperty("psn", printedSerialNumber, true));

				sb.Append("}");

				WriteTraceFile(username, "[AuthServerRestApi] Request: {0}", "sync_oath_device");

				string responseString;

				if (SendRestJson(sb.ToString(), out responseString, EndPoint))
				{
					// A reply that is not valid JSON makes this throw, which lands in the catch
					// below and returns false with ErrorCode set.
					dynamic jsonResponse = JsonConvert.DeserializeObject<dynamic>(responseString);

					isOtpSynced = GetReponseCode(jsonResponse, username);
				}
				else
				{
					// Reports the failed send from the text SendRestJson gave back; isOtpSynced is
					// left false.
					FormatSendRestRequestFailed(responseString, EndPoint);
				}
			}
			catch (Exception ex)
			{
				_errorMsg = ex.Message;
				ErrorCode = AuthServerApiRestError;
				return false;
			}

			return isOtpSynced;
		}

		public bool UpdateDeviceStatus(string username, string printedSerialNumber, bool enabled)
		{
			bool isStatusUpdated = false;

			StringBuilder sb = new StringBuilder();
			try
			{
				sb.Append("{");
				AddServerAccountInfo(sb);

				sb.Append(CreateJsonStringProperty("type", enabled ? "enable_device" : "disable_device", false));
				sb.Append(CreateJsonStringProperty("username", username, false));
				sb.Append(CreateJsonStringProperty("psn", printedSerialNumber, true));

				sb.Append("}");

				WriteTraceFile(username, "[AuthServerRestApi] Request: {0}", enabled ? "enable_device" : "disable_device");

				string responseString;

				if (SendRestJson(sb.ToString(), out responseString, EndPoint))
				{
					dynamic jsonResponse = JsonConvert.DeserializeObject<dynamic>(responseString);

					isStatusUpdated = GetReponseCode(jsonResponse, username);
				}
				else
				{
					FormatSendRestRequestFailed(responseString, EndPoint);
				}
			}
			catch (Exception ex)
			{
				_errorMsg = ex.Message;
				ErrorCode = AuthServerApiRestError;
				return false;
			}

			return isStatusUpdated;
		}

		/// <summary>
		/// The JSON carries no username; it is used only for the trace and for GetReponseCode, and
		/// the device is named by deviceId.
		/// </summary>
		public bool UpdateDeviceUserDefinedName(string username, int deviceId, string userDefinedName)
		{
			bool isNameUpdated = false;

			StringBuilder sb = new StringBuilder();
			try
			{
				sb.Append("{");
				AddServerAccountInfo(sb);

				sb.Append(CreateJsonStringProperty("type", "update_fido_device_name", false));
				// The integer is sent as a JSON string value, so 42 goes out as "42".
				sb.Append(CreateJsonStringProperty("deviceId", deviceId.ToString(), false));
				sb.Append(CreateJsonStringProperty("userDefinedName", userDefinedName, true));
	
				sb.Append("}");

				WriteTraceFile(username, "[AuthServerRestApi] Request: {0}", "update_fido_device_name");

				string responseString;

				if (SendRestJson(sb.ToString(), out responseString, EndPoint))
				{
					dynamic jsonResponse = JsonConvert.DeserializeObject<dynamic>(responseString);

					isNameUpdated = GetReponseCode(jsonResponse, username);
				}
				else
				{
					FormatSendRestRequestFailed(responseString, EndPoint);
				}
			}
			catch (Exception ex)
			{
				_errorMsg = ex.Message;
				ErrorCode = AuthServerApiRestError;
				return false;
			}

			return isNameUpdated;
		}

		public bool ValidateOtp(string username, string otp, string printedSerialNumber)
		{
			bool isOtpValid = false;

			StringBuilder sb = new StringBuilder();
			try
			{
				sb.Append("{");
				AddServerAccountInfo(sb);

				sb.Append(CreateJsonStringProperty("type", "validate_oath_otp", false));
				sb.Append(CreateJsonStringProperty("username", username, false));
				sb.Append(CreateJsonStringProperty("otp", otp, false));
				sb.Append(CreateJsonStringProperty("psn", printedSerialNumber, true));

				sb.Append("}");

				WriteTraceFile(username, "[AuthServerRestApi] Request: {0}", "validate_oath_otp");

				string responseString;

				if (SendRestJson(sb.ToString(), out responseString, EndPoint))
				{
					dynamic jsonResponse = JsonConvert.DeserializeObject<dynamic>(responseString);

					isOtpValid = GetReponseCode(jsonResponse, username);
				}
				else
				{
					FormatSendRestRequestFailed(responseString, EndPoint);
				}
			}
			catch (Exception ex)
			{
				_errorMsg = ex.Message;
				ErrorCode = AuthServerApiRestError;
				return false;
			}

			return isOtpValid;
		}

		/// <summary>
		/// Same flow as ValidateOtp with a pin field added; the trace passes the username as a
		/// format argument instead of as the prefix.
		/// </summary>
		public bool ValidateOtpPinMode(string username, string otp, string pin, string printedSerialNumber)
		{
			bool isOtpValid = false;

			StringBuilder sb = new StringBuilder();
			try
			{
				sb.Append("{");
				AddServerAccountInfo(sb);

				sb.Append(CreateJsonStringProperty("type", "validate_otp_pin_mode", false));
				sb.Append(CreateJsonStringProperty("username", username, false));
				sb.Append(CreateJsonStringProperty("otp", otp, false));
				sb.Append(CreateJsonStringProperty("pin", pin, false));
				sb.Append(CreateJsonStringProperty("psn", printedSerialNumber, true));

				sb.Append("}");

				// Only the username and request type are traced, never the JSON body, so the pin
				// and serial number stay out of the log.
				WriteTraceFile("", "[AuthServerRestApi] Request:{0}:{1}", username, "validate_otp_pin_mode");

				string responseString;

				if (SendRestJson(sb.ToString(), out responseString, EndPoint))
				{
					dynamic jsonResponse = JsonConvert.DeserializeObject<dynamic>(responseString);

					isOtpValid = GetReponseCode(jsonResponse, username);
				}
				else
				{
					FormatSendRestRequestFailed(responseString, EndPoint);
				}
			}
			catch (Exception ex)
			{
				_errorMsg = ex.Message;
				ErrorCode = AuthServerApiRestError;
				return false;
			}

			return isOtpValid;
		}

		public bool ValidateUser(string username, string password, out string sessionToken, out AdminRoleEnum userRole)
		{
			bool isUserValid = false;

			StringBuilder sb = new StringBuilder();
			// Both out values are set before the try so every return path, including the catch,
			// leaves them defined.
			sessionToken = string.Empty;
			userRole = AdminRoleEnum.None;
			try
			{
				sb.Append("{");
				AddServerAccountInfo(sb);

				sb.Append(CreateJsonStringProperty("type", "validate_user", false));
				sb.Append(CreateJsonStringProperty("username", username, false));
				sb.Append(CreateJsonStringProperty("pw", password, true));

				sb.Append("}");

				WriteTraceFile("", "[AuthServerRestApi] Request:{0}:{1}", username, "validate_user");

				string responseString;

				if (SendRestJson(sb.ToString(), out responseString, EndPoint))
				{
					dynamic jsonResponse = JsonConvert.DeserializeObject<dynamic>(responseString);

					isUserValid = GetReponseCode(jsonResponse, username);

					if (isUserValid)
					{
						// Read only after GetReponseCode accepted the reply; on rejection the
						// token stays empty.
						sessionToken = jsonResponse["sessionToken"];
						// A missing or unrecognised role must not undo a successful validation. If
						// Enum.Parse throws on an unknown name, the catch keeps AdminRoleEnum.None
						// and isUserValid stays true.
						try
						{
							if (jsonResponse["userRole"] != null)
							{
								userRole = (AdminRoleEnum)Enum.Parse(typeof(AdminRoleEnum), jsonResponse["userRole"]);
							}
						}
						catch (Exception)
						{
							// ignore it if server doesn't send userRole
						}
					}
				}
				else
				{
					FormatSendRestRequestFailed(responseString, EndPoint);
				}
			}
			catch (Exception ex)
			{
				_errorMsg = ex.Message;
				ErrorCode = AuthServerApiRestError;
				return false;
			}

			return isUserValid;
		}

		/// <summary>
		/// Method to log messages in trace file
		/// </summary>
		/// <param name="username"></param>
		/// <param name="message"></param>
		public void WriteTraceFile(string username, string message, params object[] args)
		{
			// Skips formatting entirely when tracing is off.
			if (log.TraceOn)
			{
				// The message is passed as an argument, so its placeholders are not expanded here
				// but reach log.Trace with args. For example, "user1" and "Request: {0}" become
				// "user1|Request: {0}" before args fill it. An empty username gives a line
				// starting with "|".
				string logMessage = string.Format("{0}|{1}", username, message);
				log.Trace("api", logMessage, args);
			}
		}
		#endregion PublicMethods

		#region PrivateHelpers
		private void AddServerAccountInfo(StringBuilder sb)
		{
			// In header mode nothing is appended, so the first JSON property is the type field.
			if (_useHttpHeader)
			{
				return;
			}

			WriteTraceFile("", "[AuthServerRestApi] Setting Json Account Info");

			// A blank login name is only traced; the empty value is still sent, and LoginKey is
			// not checked.
			if (string.IsNullOrEmpty(this.LoginName))
			{
				WriteTraceFile("", "[AuthServerRestApi] Setting Json Account has some blank credentials");
			}

			// Both are passed false because request fields always follow them inside the same
			// object.
			sb.Append(CreateJsonStringProperty("spAccountLoginName", LoginName, false));
			sb.Append(CreateJsonStringProperty("spAccountLoginKey", LoginKey, false));
		}
		#endregion
	}
}
