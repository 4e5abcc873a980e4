/*
 * Sends create and delete requests to an authentication REST server and reports whether each
 * succeeded. Each method builds a JSON object by hand in a StringBuilder: "{", usually the account
 * fields from AddServerAccountInfo, a "type" naming the operation, and its own properties, with
 * the final property call passing true before "}". The request is traced, posted to EndPoint with
 * SendRestJson, and the parsed reply is judged by GetReponseCode. A send failure goes to
 * FormatSendRestRequestFailed, and an exception sets the shared _errorMsg and ErrorCode to
 * AuthServerApiRestError, so callers read those fields after a false return.
 */
using System;
using System.Text;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QuariVo
{
  public partial class AuthServerRestApi
  {
    #region "AuthServer API Calls"

    /// <summary>
    /// Returns a session token for the given credentials, lasting tokenDurationMins minutes. All
    /// three out strings are set to empty first, so each is defined on every path, including the
    /// exception path.
    /// </summary>
    public bool CreateMobileSessionToken(string username, string pw, int tokenDurationMins,
                                         out string sessionToken, out string errorCode, out string errorMessage)
    {
      bool ok = false;
      var sbRequest = new StringBuilder();
      sessionToken = string.Empty;
      errorCode = string.Empty;
      errorMessage = string.Empty;

      try
      {
        // Build JSON 
        sbRequest.Append("{");
        AddServerAccountInfo(sbRequest);
        sbRequest.Append(CreateJsonStringProperty("type", "create_session_token"));
        sbRequest.Append(CreateJsonStringProperty("username", username));
        sbRequest.Append(CreateJsonStringProperty("pw", pw));
        // The duration is written as a JSON number rather than a string; being the last property,
        // it passes true.
        sbRequest.Append(CreateJsonIntProperty("sessionTokenDurationMinutes", tokenDurationMins, true));
        sbRequest.Append("}");

        // The trace masks the password by replacing the exact text that CreateJsonStringProperty
        // produced for "pw" with the same property holding asterisks; this only matches because
        // both calls get the same name and value.
        WriteTraceFile(username, "[AuthServerRestApi] Request: {0}",
                       sbRequest.ToString().Replace(CreateJsonStringProperty("pw", pw), CreateJsonStringProperty("pw", "********")));

        // Submit JSON and get JSON response
        string response;
        if (SendRestJson(sbRequest.ToString(), out response, EndPoint))
        {
          dynamic dyObj = JsonConvert.DeserializeObject(response);
          ok = GetReponseCode(dyObj, username);
          // The token is copied only when the response code is good and the reply has a
          // sessionToken key; otherwise it stays empty.
          if (ok && dyObj["sessionToken"] != null)
          {
            sessionToken = dyObj["sessionToken"];
          }
        }
        else
        {
          // ok stays false here, and the error fields are copied out below.
          FormatSendRestRequestFailed(response, EndPoint);
        }
      }
      catch (Exception ex)
      {
        _errorMsg = ex.Message;
        ErrorCode = AuthServerApiRestError;
        ok = false;
      }

      // Runs after success, send failure and the catch alike, so the caller always gets the
      // current ErrorCode as text and ErrorMsg.
      errorCode = ErrorCode.ToString();
      errorMessage = ErrorMsg;
      return ok;
    }

    // ************************************************************

    public bool CreateServerChallenge(string username, string printedSerialNumber, out string serverChallengeCode)
    {
      bool ok = false;
      var sbRequest = new StringBuilder();
      serverChallengeCode = string.Empty;

      try
      {
        // Build JSON 
        sbRequest.Append("{");
        AddServerAccountInfo(sbRequest);
        sbRequest.Append(CreateJsonStringProperty("type", "create_server_challenge"));
        sbRequest.Append(CreateJsonStringProperty("username", username));
        sbRequest.Append(CreateJsonStringProperty("psn", printedSerialNumber, true));
        sbRequest.Append("}");

        WriteTraceFile(username, "[AuthServerRestApi] Request: {0}", sbRequest);

        // Submit JSON and get JSON response
        string response;
        if (SendRestJson(sbRequest.ToString(), out response, EndPoint))
        {
          dynamic dyObj = JsonConvert.DeserializeObject(response);
          ok = GetReponseCode(dyObj, username);
          if (ok)
          {
            // When the reply is good but lacks serverChallengeCode, the out value becomes null,
            // whereas a bad response code leaves it as the empty string, so callers may see
            // either.
            serverChallengeCode = (dyObj["serverChallengeCode"] != null) ? (string)dyObj["serverChallengeCode"] : null;
          }
        }
        else
        {
          FormatSendRestRequestFailed(response, EndPoint);
        }
      }
      catch (Exception ex)
      {
        _errorMsg = ex.Message;
        ErrorCode = AuthServerApiRestError;
        // Assigning the challenge code is the last step in the try, so here it is still empty.
        return false;
      }

      return ok;
    }

    // ************************************************************
    public bool DeleteKey(string username, string keyname, string appId)
    {
      bool ok = false;
      var sbRequest = new StringBuilder();

      try
      {
        // appId is checked before any JSON is built, so a null or empty value returns false with
        // the error fields set and no request is sent.
        if (string.IsNullOrEmpty(appId))
        {
          _errorMsg = "Server.AppId is not set in configuration file. It should be the url of this site. Do not forget https://";
          ErrorCode = AuthServerApiRestError;
          return false;
        }

        // Build JSON 
        sbRequest.Append("{");
        AddServerAccountInfo(sbRequest);
        sbRequest.Append(CreateJsonStringProperty("type", "delete_key"));
        sbRequest.Append(CreateJsonStringProperty("username", username));
        sbRequest.Append(CreateJsonStringProperty("appId", appId));
        sbRequest.Append(CreateJsonStringProperty("securityKeyName", keyname, true));
        sbRequest.Append("}");

        WriteTraceFile(username, "[AuthServerRestApi] Request: {0}", sbRequest);

        // Submit JSON and get JSON response
        string response;
        if (SendRestJson(sbRequest.ToString(), out response, EndPoint))
        {
          dynamic dyObj = JsonConvert.DeserializeObject(response);
          ok = GetReponseCode(dyObj, username);
        }
        else
        {
          FormatSendRestRequestFailed(response, EndPoint);
        }
      }
      catch (Exception ex)
      {
        _errorMsg = ex.Message;
        ErrorCode = AuthServerApiRestError;
        // ok is still false here, because its only assignment comes from GetReponseCode at the end
        // of the try.
        return ok;
      }

      return ok;
    }

    // ************************************************************

    public bool DeletePushMobileUserDevice(string username, Constants.PushMobileOsType pushType, string url, string device, string token)
    {
      bool ok = false;
      var sbRequest = new StringBuilder();

      try
      {
        // Build JSON 
        sbRequest.Append("{");
        // Unlike the other requests, this one has no AddServerAccountInfo fields; it carries the
        // push type as an int, the url as relyingPartner, and the device token.
        sbRequest.Append(CreateJsonStringProperty("type", "delete_push_user_device"));
        sbRequest.Append(CreateJsonIntProperty("pushType", (int)pushType));
        sbRequest.Append(CreateJsonStringProperty("relyingPartner", url));
        sbRequest.Append(CreateJsonStringProperty("username", username));
        sbRequest.Append(CreateJsonStringProperty("token", token));
        sbRequest.Append(CreateJsonStringProperty("deviceName", device, true));
        sbRequest.Append("}");

        WriteTraceFile("", "[AuthServerRestApi] Request: {0}", sbRequest);

        // Submit JSON and get JSON response
        string response;
        if (SendRestJson(sbRequest.ToString(), out response, EndPoint))
        {
          dynamic dyObj = JsonConvert.DeserializeObject(response);
          // The operation name is passed where the other methods pass the username.
          ok = GetReponseCode(dyObj, "delete_push_user_device");
        }
        else
        {
          FormatSendRestRequestFailed(response, EndPoint);
        }
      }
      catch (Exception ex)
      {
        _errorMsg = ex.Message;
        ErrorCode = AuthServerApiRestError;
        return false;
      }

      return ok;
    }

    // ************************************************************

    public bool DeleteSessionToken(string sessionToken)
    {
      bool ok = false;
      var sbRequest = new StringBuilder();

      try
      {
        // Build JSON 
        sbRequest.Append("{");
        AddServerAccountInfo(sbRequest);
        sbRequest.Append(CreateJsonStringProperty("type", "expire_session_token"));
        sbRequest.Append(CreateJsonStringProperty("sessionToken", sessionToken));
        // Sends an expire_session_token request with isFullDeletion always true.
        sbRequest.Append(CreateJsonBoolProperty("isFullDeletion", true, true));
        sbRequest.Append("}");

        WriteTraceFile(string.Empty, "[AuthServerRestApi] Request: {0}", sbRequest);

        // Submit JSON and get JSON response
        string response;
        if (SendRestJson(sbRequest.ToString(), out response, EndPoint))
        {
          dynamic dyObj = JsonConvert.DeserializeObject(response);
          // An empty string is passed as the username, matching the empty name used in the trace.
          ok = GetReponseCode(dyObj, string.Empty);
        }
        else
        {
          FormatSendRestRequestFailed(response, EndPoint);
        }
      }
      catch (Exception ex)
      {
        _errorMsg = ex.Message;
        ErrorCode = AuthServerApiRestError;
        return ok;
      }

      return ok;
    }

    // ************************************************************

    public bool DeleteStaleKeys(string username)
    {
      var sbRequest = new StringBuilder();

      try
      {
        // Build JSON 
        sbRequest.Append("{");
        AddServerAccountInfo(sbRequest);
        sbRequest.Append(CreateJsonStringProperty("type", "delete_stale_keys"));
        sbRequest.Append(CreateJsonStringProperty("username", username, true));
        sbRequest.Append("}");

        WriteTraceFile(username, "[AuthServerRestApi] Request: {0}", sbRequest);

        // Submit JSON and get JSON response
        string response;
        if (SendRestJson(sbRequest.ToString(), out response, EndPoint))
        {
          dynamic dyObj = JsonConvert.DeserializeObject(response);

          // Returns straight away with the response-code result; the final return false is reached
          // only after a send failure or an exception.
          return GetReponseCode(dyObj, username);
        }
        else
        {
          FormatSendRestRequestFailed(response, EndPoint);
        }
      }
      catch (Exception ex)
      {
        _errorMsg = ex.Message;
        ErrorCode = AuthServerApiRestError;
      }

      return false;
    }

    #endregion
  }
}
