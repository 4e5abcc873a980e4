// Stand-in for the auth server, which this project can't have: see README.md.
using System;
using System.Linq;
using System.Text;
using MelbeTor;
using Newtonsoft.Json.Linq;

namespace AuthServer
{
    /// <summary>
    /// Answers the JSON requests of QuariVo.AuthServerRestApi: the request's type names the call
    /// </summary>
    public class JsonCalls
    {
        private readonly AuthStore _store;
        private readonly string _baseUrl;
        private JObject _request = new JObject();

        public JsonCalls(AuthStore store, string baseUrl)
        {
            _store = store;
            _baseUrl = baseUrl;
        }

        public string Answer(string json, string authorization)
        {
            JObject answer = new JObject { ["errorCode"] = 0, ["errorMessage"] = string.Empty };
            try
            {
                _request = JObject.Parse(json);
                string login = S("spAccountLoginName");
                string key = S("spAccountLoginKey");
                if (authorization != null && authorization.StartsWith("Basic "))
                {
                    string[] basic = Encoding.ASCII.GetString(Convert.FromBase64String(authorization.Substring(6))).Split(new[] { ':' }, 2);
                    login = basic[0];
                    key = basic[1];
                }
                Handle(_store.CheckAccount(login, key), answer);
            }
            catch (Exception ex)
            {
                answer = new JObject { ["errorCode"] = (ex as AuthError)?.Code ?? 9999, ["errorMessage"] = ex.Message };
            }

            if (S("type") != "event_log_sync_start")
            {
                _store.Log(S("type") + " " + S("username") + ": " + answer["errorMessage"], (int)answer["errorCode"]);
            }
            return answer.ToString();
        }

        private string S(string name)
        {
            return (string)_request[name] ?? string.Empty;
        }

        private int I(string name)
        {
            int.TryParse(S(name), out int value);
            return value;
        }

        private bool B(string name)
        {
            return S(name).ToLower() == "true" || S(name) == "1";
        }

        private void Handle(Account account, JObject a)
        {
            StoredUser user;
            StoredDevice device;

            switch (S("type"))
            {
                case "get_system_time":
                    a["systemTime"] = Util.GetCurrentUnixTime();
                    break;

                case "add_user":
                case "add_u2f_user":
                    _store.AddUser(S("username"), S("pw"), S("firstName"), S("lastName"), S("email"), S("mobile"));
                    break;

                case "find_user":
                    user = _store.Users.FirstOrDefault(u => u.Login == S("username") || (B("checkEmail") && u.Email == S("username")))
                        ?? _store.User(S("username"));
                    a["userStatus"] = 1;
                    a["username"] = user.Login;
                    a["firstName"] = user.FirstName;
                    a["lastName"] = user.LastName;
                    a["mobile"] = user.Mobile;
                    a["email"] = user.Email;
                    a["Devices"] = new JArray(_store.Devices.Where(d => d.Username == user.Login).Select(DeviceJson));
                    break;

                case "find_users":
                    string filter = S("queryFilter");
                    a["Users"] = new JArray(_store.Users
                        .Where(u => S("queryFilterType") == "email" ? u.Email == filter
                            : (u.Login + " " + u.FirstName + " " + u.LastName).Contains(filter))
                        .Select(u => new JObject { ["Login Name"] = u.Login, ["Id"] = u.Id }));
                    break;

                case "delete_user":
                    user = _store.User(S("username"));
                    _store.Users.Remove(user);
                    foreach (StoredDevice held in _store.Devices.Where(d => d.Username == user.Login).ToList())
                    {
                        if (B("removeRelated"))
                        {
                            _store.Devices.Remove(held);
                        }
                        held.Username = string.Empty;
                    }
                    break;

                case "validate_user":
                case "create_session_token":
                    user = _store.CheckUser(S("username"), S("pw"));
                    string token = _store.RandomHex(16);
                    int minutes = I("sessionTokenDurationMinutes") > 0 ? I("sessionTokenDurationMinutes") : 60;
                    _store.Sessions[token] = Tuple.Create(user.Login, account?.Id ?? 0, DateTime.UtcNow.AddMinutes(minutes));
                    a["sessionToken"] = token;
                    break;

                case "is_session_token_valid":
                    Session();
                    break;

                case "expire_session_token":
                    Session();
                    _store.Sessions.Remove(S("sessionToken"));
                    break;

                case "find_account_by_mobile_session_token":
                    a["partnerId"] = Session().Item2;
                    a["username"] = Session().Item1;
                    break;

                case "change_user_password":
                    _store.User(S("username")).Password = S("pw");
                    break;

                case "add_oath_device":
                    _store.AddDevice(S("username"), S("psn"), null, S("secretKeyHex"), I("OtpType"), 0, I("windowSize"), S("OtpPin"), I("deviceType"));
                    break;

                case "add_u2f_device":
                    user = _store.User(S("username"));
                    device = _store.AddDevice(user.Login, null, null, null, I("OtpType"), 0, 0, null, I("deviceType"));
                    device.Alias = S("softTokenAlias");
                    device.Enabled = S("deviceStatus") != "disabled";
                    user.Keys.Add(new SecurityKey { Id = device.Id, Name = device.Alias == string.Empty ? device.PrintedSerialNumber : device.Alias, KeyHandle = _store.RandomHex(32) });
                    break;

                case "find_device":
                    device = _store.Device(null, S("psn") == string.Empty ? S("tokenID") : S("psn"));
                    a.Merge(DeviceJson(device));
                    a["username"] = device.Username;
                    a["email"] = _store.Users.FirstOrDefault(u => u.Login == device.Username)?.Email;
                    break;

                case "enable_device":
                case "disable_device":
                    _store.Device(S("username"), S("psn")).Enabled = S("type") == "enable_device";
                    break;

                case "delete_device":
                    device = _store.Device(S("username"), S("psn"));
                    _store.Devices.Remove(device);
                    _store.User(S("username")).Keys.RemoveAll(k => k.Id == device.Id);
                    break;

                case "active_oath_device":
                case "sync_oath_device":
                    _store.Activate(_store.EnabledDevice(S("username"), S("psn")), S("otp1"), S("otp2"), S("type") == "sync_oath_device");
                    break;

                case "validate_oath_otp":
                    device = _store.EnabledDevice(S("username"), S("psn"));
                    _store.Check(device, S("otp"), device.Pin, false);
                    break;

                case "validate_otp_pin_mode":
                    device = _store.EnabledDevice(S("username"), S("psn"));
                    if (device.Pin != S("pin"))
                    {
                        throw new AuthError(ErrorCodes.OtpInvalid, "Invalid PIN");
                    }
                    _store.Check(device, S("otp"), S("pin"), false);
                    break;

                case "send_oath_otp":
                    user = _store.User(S("username"));
                    device = _store.Devices.FirstOrDefault(d => d.Username == user.Login && d.Enabled);
                    if (device == null)
                    {
                        if (!B("allowNoTokens"))
                        {
                            throw new AuthError(ErrorCodes.NoDevicesDefined, "No devices defined for " + user.Login);
                        }
                        break;
                    }
                    long counter = device.OtpType == (int)OtpType.Event ? device.Counter + 1 : _store.TimeCounter(device);
                    _store.Send("send_oath_otp to " + (S("deliveryMethod") == "1" ? user.Email : user.Mobile) + ": code " + _store.Generate(device, counter, device.Pin));
                    break;

                case "send_device_activation":
                    user = _store.User(S("username"));
                    device = _store.Device(user.Login, S("psn"));
                    _store.Send("send_device_activation to " + (S("deliveryMethod") == "sms" ? user.Mobile : user.Email)
                        + ": token id " + device.TokenId + ", server " + S("serverEndpoint"));
                    break;

                case "get_oath_device_qrcode":
                    user = S("pw") == string.Empty ? _store.User(S("username")) : _store.CheckUser(S("username"), S("pw"));
                    string uri = AuthStore.ActivationUri(_baseUrl, _store.Device(user.Login, S("deviceId")), S("accountName"));
                    a["QRCodeURL"] = S("customChartUrl") + Uri.EscapeDataString(uri);
                    a["SPMobileInstantActivationUri"] = uri;
                    if (S("token") != string.Empty)
                    {
                        user.PushDevices.Add(new[] { S("pushType"), S("deviceName"), S("token"), S("relyingPartner") });
                        a["provisionToken"] = _store.RandomHex(16);
                    }
                    break;

                case "delete_push_user_device":
                    user = _store.User(S("username"));
                    if (user.PushDevices.RemoveAll(p => p[1] == S("deviceName") && p[2] == S("token")) == 0)
                    {
                        throw new AuthError(ErrorCodes.DeviceNotFound, "Push device " + S("deviceName") + " not found");
                    }
                    break;

                case "send_push_message":
                    a["authnUserReqId"] = _store.Push(_store.User(S("username")),
                        "send_push_message " + S("appName") + ": " + S("authnReason") + " for " + S("authnAccount") + " at " + S("relyingPartyUrl")).ReqId;
                    break;

                case "tap_auth_response":
                    PushRequest(p => p.ReqId == S("appReqId")).Approved = I("errorCode") == 0;
                    break;

                case "is_user_push_authenticated":
                    if (!PushRequest(p => p.ReqId == S("authnUserReqId") && p.Username == S("username")).Approved)
                    {
                        throw new AuthError(ErrorCodes.PartnerUserLoginFailed, "Push request not approved");
                    }
                    break;

                case "pre_sign":
                    user = _store.User(S("username"));
                    a["SignRequest"] = new JArray(user.Keys
                        .Where(k => S("psn") == string.Empty || _store.Devices.Any(d => d.Id == k.Id && d.PrintedSerialNumber == S("psn")))
                        .Select(k => new JObject
                        {
                            ["keyHandle"] = k.KeyHandle, ["appId"] = S("appId"), ["securityKeyName"] = k.Name,
                            ["version"] = "U2F_V2", ["id"] = k.Id, ["lastUpdateDate"] = k.LastUpdateDate,
                            ["state"] = _store.Devices.Any(d => d.Id == k.Id && d.Enabled) ? 0 : 1
                        }));
                    break;

                case "delete_key":
                    if (_store.User(S("username")).Keys.RemoveAll(k => k.Name == S("securityKeyName")) == 0)
                    {
                        throw new AuthError(ErrorCodes.DeviceNotFound, "Security key " + S("securityKeyName") + " not found");
                    }
                    break;

                case "delete_stale_keys":
                    _store.User(S("username")).Keys.RemoveAll(k => !_store.Devices.Any(d => d.Id == k.Id && d.Enabled));
                    break;

                case "update_fido_device_name":
                    SecurityKey securityKey = _store.Users.SelectMany(u => u.Keys).FirstOrDefault(k => k.Id == I("deviceId"))
                        ?? throw new AuthError(ErrorCodes.DeviceNotFound, "Security key " + S("deviceId") + " not found");
                    securityKey.Name = S("userDefinedName");
                    securityKey.LastUpdateDate = DateTime.UtcNow;
                    break;

                case "get_verified_methods":
                    user = _store.User(S("username"));
                    JArray methods = new JArray();
                    if (_store.Devices.Any(d => d.Username == user.Login && d.Enabled)) methods.Add("otp");
                    if (user.Keys.Count > 0) methods.Add("u2f");
                    if (user.PushDevices.Count > 0) methods.Add("push");
                    if (!string.IsNullOrEmpty(user.Mobile)) methods.Add("sms");
                    if (!string.IsNullOrEmpty(user.Email)) methods.Add("email");
                    a["methods"] = methods;
                    break;

                case "create_server_challenge":
                    a["serverChallengeCode"] = _store.ServerChallenge(_store.EnabledDevice(S("username"), S("psn")));
                    break;

                case "send_password_recovery":
                    user = _store.Users.FirstOrDefault(u => u.Email == S("email") && S("email") != string.Empty)
                        ?? throw new AuthError(ErrorCodes.PartnerUserForgetPasswordFailed, "No user with e-mail " + S("email"));
                    string rid = _store.RandomHex(16);
                    string mid = _store.RandomHex(16);
                    _store.Recoveries[rid] = new[] { mid, user.Login };
                    _store.Send("send_password_recovery to " + user.Email + ": " + S("resetPasswordUrl") + "?rid=" + rid + "&mid=" + mid);
                    break;

                case "password_recovery_change_password":
                    if (!_store.Recoveries.TryGetValue(S("rid"), out string[] recovery) || recovery[0] != S("mid"))
                    {
                        throw new AuthError(ErrorCodes.PartnerUserForgetPasswordFailed, "Recovery code not found");
                    }
                    _store.User(recovery[1]).Password = S("pw");
                    _store.Recoveries.Remove(S("rid"));
                    break;

                case "directory_sync_start":
                    foreach (JToken aduser in (JArray)_request["adusers"] ?? new JArray())
                    {
                        string login = (string)aduser["LoginName"];
                        user = _store.Users.FirstOrDefault(u => u.Login == login) ?? _store.AddUser(login, string.Empty, null, null, null, null);
                        user.FirstName = (string)aduser["FirstName"];
                        user.LastName = (string)aduser["LastName"];
                        user.Email = (string)aduser["Email"];
                        user.Mobile = (string)aduser["CellPhone"];
                    }
                    break;

                case "event_log_sync_start":
                    if (_store.EventLogSynced >= _store.EventLog.Count)
                    {
                        throw new AuthError(ErrorCodes.SyncEventLogNothingToSync, "Nothing to sync");
                    }
                    Tuple<string, int> entry = _store.EventLog[_store.EventLogSynced++];
                    a["message"] = entry.Item1;
                    a["severity"] = entry.Item2 == 0 ? "Information" : "Error";
                    a["resultCode"] = entry.Item2;
                    break;

                default:
                    throw new AuthError(9999, "Unknown request type " + S("type"));
            }
        }

        private static JObject DeviceJson(StoredDevice device)
        {
            return new JObject
            {
                ["psn"] = device.PrintedSerialNumber, ["deviceType"] = device.DeviceType, ["otpType"] = device.OtpType,
                ["otpLength"] = device.OtpLength, ["deviceStatus"] = device.Enabled ? 1 : 0, ["tokenID"] = device.TokenId,
                ["activationStatus"] = device.Activated ? 1 : 0, ["tokenAlias"] = device.Alias
            };
        }

        private Tuple<string, int, DateTime> Session()
        {
            if (!_store.Sessions.TryGetValue(S("sessionToken"), out Tuple<string, int, DateTime> session) || session.Item3 < DateTime.UtcNow)
            {
                throw new AuthError(9999, "Session token not valid");
            }
            return session;
        }

        private PushRequest PushRequest(Func<PushRequest, bool> match)
        {
            return _store.PushRequests.FirstOrDefault(match) ?? throw new AuthError(9999, "Push request not found");
        }
    }
}
