// Stand-in for the auth server, which this project can't have: see README.md.
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using MelbeTor;

namespace AuthServer
{
    /// <summary>
    /// Answers the .aspx calls of MelbeTor.SyleLioClient and ProvisionDevice: a line a value
    /// </summary>
    public class AspxCalls
    {
        private readonly AuthStore _store;
        private readonly string _baseUrl;
        private NameValueCollection _query = new NameValueCollection();

        public AspxCalls(AuthStore store, string baseUrl)
        {
            _store = store;
            _baseUrl = baseUrl;
        }

        public string Answer(string name, NameValueCollection query)
        {
            string[] values = new string[0];
            int code = 0;
            string message = string.Empty;
            try
            {
                _query = query;
                values = Handle(name);
            }
            catch (Exception ex)
            {
                code = (ex as AuthError)?.Code ?? 9999;
                values = name == "EnrollUser" ? new[] { string.Empty } : values;
                message = ex.Message.Replace('\n', ' ').Replace('\r', ' ');
            }
            _store.Log(name + " " + Q("PUL") + ": " + message, code);

            StringBuilder answer = new StringBuilder();
            foreach (string line in new[] { name, Util.GetCurrentUnixTime().ToString(), code.ToString(), message }.Concat(values))
            {
                answer.Append(line).Append('\n');
            }
            return answer.Append('\n').ToString();
        }

        private string Q(string name)
        {
            return _query[name] ?? string.Empty;
        }

        private int I(string name)
        {
            int.TryParse(Q(name), out int value);
            return value;
        }

        private string[] Handle(string name)
        {
            StoredUser user;
            StoredDevice device;

            if (name != "GetSystemTime" && name != "ProvisionDevice")
            {
                _store.CheckAccount(Q("PLN"), Q("PLP"));
            }

            switch (name)
            {
                case "GetSystemTime":
                    return new[] { Util.GetCurrentUnixTime().ToString() };

                case "EnrollCompany":
                    if (Q("ULO") == string.Empty || _store.Accounts.Any(a => a.Login == Q("ULO")))
                    {
                        throw new AuthError(ErrorCodes.EnrollPartnerFailed, "Account " + Q("ULO") + " can't be enrolled");
                    }
                    Account account = new Account { Id = _store.NextId(), Login = Q("ULO"), Password = _store.RandomHex(8), CompanyName = Q("CN") };
                    _store.Accounts.Add(account);
                    return new[] { account.Login, account.Password };

                case "EnrollUser":
                    user = Q("OAD") == "1" ? _store.User(Q("ULO"))
                        : _store.AddUser(Q("ULO"), Q("ULP"), Q("UFN"), Q("ULN"), Q("UEM"), Q("UCP"));
                    device = _store.AddDevice(user.Login, null, Q("DID"), null, I("PWT"), I("PWL"), I("PWW"), Q("PWI"), I("DT"));
                    return new[] { device.TokenId };

                case "ProvisionDevice":
                    if (Q("PUL") != string.Empty)
                    {
                        _store.CheckUser(Q("PUL"), Q("PUP"));
                    }
                    device = _store.EnabledDevice(Q("PUL"), Q("DID"));
                    return new[]
                    {
                        device.PrintedSerialNumber, device.Alias, device.SecretKey, device.SecretKeyOcraClient, device.SecretKeyOcraServer,
                        device.OtpType.ToString(), device.OtpLength.ToString(), device.WindowSize.ToString(), device.StartingCounter.ToString(),
                        device.Counter.ToString(), _baseUrl, string.Empty
                    };

                case "ProvisionQRCode":
                    return new[] { AuthStore.ActivationUri(_baseUrl, _store.Device(Q("PUL"), null), Q("ACN")) };

                case "ValidateOTP":
                    device = _store.EnabledDevice(Q("PUL"), Q("PS"));
                    long accepted = _store.Check(device, Q("O"), device.Pin, false);
                    string serverCode = device.SecretKeyOcraServer == string.Empty ? string.Empty : _store.ServerChallenge(device);
                    if (I("OCODES") > 0)
                    {
                        return new[] { serverCode, string.Join(",", Enumerable.Range(1, I("OCODES")).Select(i => _store.Generate(device, accepted + i, device.Pin))) };
                    }
                    return serverCode == string.Empty ? new string[0] : new[] { serverCode };

                case "FindUser":
                    user = _store.User(Q("PUL"));
                    return new[] { _store.Devices.Count(d => d.Username == user.Login).ToString() };

                case "SendPush":
                    return new[] { _store.Push(_store.User(Q("PUL")), "SendPush " + Q("ANM") + ": " + Q("RE") + " for " + Q("ACC") + " at " + Q("RP")).ReqId };

                case "CreateUserTransaction":
                    _store.User(Q("PUL"));
                    if (Q("RC") == string.Empty)
                    {
                        throw new AuthError(ErrorCodes.UpdateTransactionReferenceCodeNotSpecified, "Reference code not specified");
                    }
                    string approvalCode = _store.RandomDigits(6);
                    _store.Transactions[Q("RC")] = new[] { Q("PUL"), approvalCode, "pending" };
                    return new[] { approvalCode };

                case "UpdateTransactionStatus":
                    if (Q("RC") == string.Empty)
                    {
                        throw new AuthError(ErrorCodes.UpdateTransactionReferenceCodeNotSpecified, "Reference code not specified");
                    }
                    if (!_store.Transactions.TryGetValue(Q("RC"), out string[] transaction) || transaction[0] != Q("PUL"))
                    {
                        throw new AuthError(ErrorCodes.UpdateTransactionReferenceCodeNotFound, "Reference code " + Q("RC") + " not found");
                    }
                    if (transaction[1] != Q("APC"))
                    {
                        throw new AuthError(ErrorCodes.UpdateTransactionApprovalCodeMissmatch, "Approval code does not match");
                    }
                    transaction[2] = Q("APT") == "1" ? "approved" : "denied";
                    return new string[0];

                case "CreateServerChallenge":
                    return new[] { _store.ServerChallenge(_store.EnabledDevice(Q("PUL"), Q("PS"))) };

                case "ActivateDevice":
                case "SynchronizeDevice":
                    _store.Activate(_store.EnabledDevice(Q("PUL"), Q("PS")), Q("O1"), Q("O2"), name == "SynchronizeDevice");
                    return new string[0];

                default:
                    throw new AuthError(9999, "Unknown call " + name);
            }
        }
    }
}
