// Stand-in for the auth server, which this project can't have: see README.md.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using MelbeTor;
using MelbeTor.Crypto;

namespace AuthServer
{
    /// <summary>
    /// What the requests made, kept in memory, and the rules both protocols share:
    /// accounts, users and their tokens, and the codes of a token computed as FormMain computes them.
    /// </summary>
    public class AuthStore
    {
        public readonly List<Account> Accounts = new List<Account>();
        public readonly List<StoredUser> Users = new List<StoredUser>();
        public readonly List<StoredDevice> Devices = new List<StoredDevice>();
        public readonly List<PushRequest> PushRequests = new List<PushRequest>();
        public readonly Dictionary<string, Tuple<string, int, DateTime>> Sessions = new Dictionary<string, Tuple<string, int, DateTime>>();
        public readonly Dictionary<string, string[]> Transactions = new Dictionary<string, string[]>();
        public readonly Dictionary<string, string[]> Recoveries = new Dictionary<string, string[]>();
        public readonly List<Tuple<string, int>> EventLog = new List<Tuple<string, int>>();
        public int EventLogSynced;

        private readonly RandomNumberGenerator _random = RandomNumberGenerator.Create();
        private int _lastId;

        public int NextId()
        {
            return ++_lastId;
        }

        public string RandomHex(int bytes)
        {
            byte[] data = new byte[bytes];
            _random.GetBytes(data);
            return Util.ByteToHex(data).ToUpper();
        }

        public string RandomDigits(int digits)
        {
            byte[] data = new byte[digits];
            _random.GetBytes(data);
            return string.Concat(data.Select(b => b % 10));
        }

        /// <summary>
        /// The account that sends a request: none when no name is given, else the account whose login and password these are
        /// </summary>
        public Account CheckAccount(string login, string password)
        {
            if (string.IsNullOrEmpty(login))
            {
                return null;
            }
            return Accounts.FirstOrDefault(a => a.Login == login && a.Password == password)
                ?? throw new AuthError(ErrorCodes.PartnerLoginFailed, "Account login failed");
        }

        public StoredUser User(string login)
        {
            return Users.FirstOrDefault(u => u.Login == login)
                ?? throw new AuthError(ErrorCodes.PartnerUserLoginFailed, "User " + login + " not found");
        }

        public StoredUser CheckUser(string login, string password)
        {
            StoredUser user = User(login);
            if (user.Password != password)
            {
                throw new AuthError(ErrorCodes.PartnerUserLoginFailed, "Wrong password for user " + login);
            }
            return user;
        }

        public StoredUser AddUser(string login, string password, string firstName, string lastName, string email, string mobile)
        {
            if (string.IsNullOrEmpty(login) || Users.Any(u => u.Login == login))
            {
                throw new AuthError(ErrorCodes.EnrollUserFailed, "User " + login + " can't be added");
            }
            StoredUser user = new StoredUser
            {
                Id = NextId(), Login = login, Password = password, FirstName = firstName,
                LastName = lastName, Email = email, Mobile = mobile
            };
            Users.Add(user);
            return user;
        }

        /// <summary>
        /// Adds a token; a secret, serial number or token id not given is generated
        /// </summary>
        public StoredDevice AddDevice(string username, string psn, string tokenId, string secretKeyHex, int otpType,
            int otpLength, int windowSize, string pin, int deviceType)
        {
            if (!string.IsNullOrEmpty(username))
            {
                User(username);
            }
            StoredDevice device = new StoredDevice
            {
                Id = NextId(),
                Username = username ?? string.Empty,
                PrintedSerialNumber = string.IsNullOrEmpty(psn) ? RandomDigits(10) : psn,
                TokenId = string.IsNullOrEmpty(tokenId) ? RandomDigits(12) : tokenId,
                SecretKey = string.IsNullOrEmpty(secretKeyHex) ? RandomHex(20) : secretKeyHex,
                OtpType = otpType,
                OtpLength = otpLength > 0 ? otpLength : 6,
                WindowSize = windowSize > 0 ? windowSize : 30,
                Pin = pin ?? string.Empty,
                DeviceType = deviceType
            };
            if (otpType == (int)MelbeTor.OtpType.Ocra || otpType == (int)MelbeTor.OtpType.OcraAndPin)
            {
                device.SecretKeyOcraClient = RandomHex(20);
                device.SecretKeyOcraServer = RandomHex(20);
            }
            Devices.Add(device);
            return device;
        }

        /// <summary>
        /// The token with this serial number or token id, held by the user where one is named;
        /// the user's first token where neither is given
        /// </summary>
        public StoredDevice Device(string username, string id)
        {
            if (!string.IsNullOrEmpty(username))
            {
                User(username);
            }
            return Devices.FirstOrDefault(d => (string.IsNullOrEmpty(username) || d.Username == username)
                    && (string.IsNullOrEmpty(id) ? !string.IsNullOrEmpty(username) : (d.PrintedSerialNumber == id || d.TokenId == id)))
                ?? throw new AuthError(ErrorCodes.DeviceNotFound, "Device " + id + " not found");
        }

        public StoredDevice EnabledDevice(string username, string id)
        {
            StoredDevice device = Device(username, id);
            if (!device.Enabled)
            {
                throw new AuthError(ErrorCodes.DeviceDiabled, "Device " + device.PrintedSerialNumber + " is disabled");
            }
            return device;
        }

        public long TimeCounter(StoredDevice device)
        {
            return (Util.GetCurrentUnixTime() - device.StartingCounter) / device.WindowSize;
        }

        /// <summary>
        /// The token's code at this counter, as FormMain computes it for the token's kind
        /// </summary>
        public string Generate(StoredDevice device, long counter, string pin)
        {
            OathAuthenticationApi api = new OathAuthenticationApi();
            byte[] secretKey = Util.HexToByte(device.SecretKey);

            switch ((OtpType)device.OtpType)
            {
                case MelbeTor.OtpType.Event:
                case MelbeTor.OtpType.Time:
                    return api.Hotp(secretKey, counter, false, device.OtpLength, "HmacSHA1");
                case MelbeTor.OtpType.TimeAndPasssword:
                    return api.Hotp(secretKey, counter, pin, false, device.OtpLength);
                case MelbeTor.OtpType.Ocra:
                case MelbeTor.OtpType.OcraAndPin:
                    return Ocra(device, counter, pin, false);
                default:
                    throw new AuthError(ErrorCodes.OtpTypeInvalid, "OTP type " + device.OtpType + " is not served");
            }
        }

        /// <summary>
        /// Checks a token's code: an event token's counters after the stored one, moving it on to the one that matches;
        /// a time token's windows either side of now. A synchronisation looks further. Gives the counter that matched.
        /// </summary>
        public long Check(StoredDevice device, string code, string pin, bool sync)
        {
            if (device.OtpType == (int)MelbeTor.OtpType.Event)
            {
                for (long counter = device.Counter + 1; counter <= device.Counter + (sync ? 1000 : 10); counter++)
                {
                    if (Generate(device, counter, pin) == code)
                    {
                        device.Counter = counter;
                        return counter;
                    }
                }
            }
            else
            {
                long now = TimeCounter(device);
                for (long counter = now - (sync ? 10 : 1); counter <= now + (sync ? 10 : 1); counter++)
                {
                    if (Generate(device, counter, pin) == code)
                    {
                        return counter;
                    }
                }
            }
            throw new AuthError(ErrorCodes.OtpInvalid, "Invalid OTP");
        }

        /// <summary>
        /// The OCRA code that FormMain.VerifyServerChallenge accepts now
        /// </summary>
        public string ServerChallenge(StoredDevice device)
        {
            if (string.IsNullOrEmpty(device.SecretKeyOcraServer))
            {
                throw new AuthError(ErrorCodes.DeviceIsNotAChallengeDevice, "Device " + device.PrintedSerialNumber + " is not a challenge device");
            }
            return Ocra(device, TimeCounter(device), null, true);
        }

        private static string Ocra(StoredDevice device, long counter, string pin, bool server)
        {
            OathAuthenticationApi api = new OathAuthenticationApi();
            string ocraSuite = "OCRA-1:HOTP-SHA1-" + device.OtpLength + ":QN10";
            string qClient = api.Hotp(Util.HexToByte(device.SecretKeyOcraClient), counter, false, 10, "HmacSHA1");
            string qServer = api.Hotp(Util.HexToByte(device.SecretKeyOcraServer), counter, false, 10, "HmacSHA1");
            string pinHashHex = string.Empty;

            if (!server && device.OtpType == (int)MelbeTor.OtpType.OcraAndPin && !string.IsNullOrEmpty(pin))
            {
                pinHashHex = Util.ByteToHex(new SHA1Managed().ComputeHash(Encoding.ASCII.GetBytes(pin)));
            }
            return api.GenerateOcra((pinHashHex.Length > 0) ? ocraSuite + "-PSHA1" : ocraSuite, device.SecretKey, string.Empty,
                server ? qClient + qServer : qServer + qClient, pinHashHex, string.Empty, string.Empty);
        }

        /// <summary>
        /// Checks the first code and then, where given, the second
        /// </summary>
        public void Activate(StoredDevice device, string otp1, string otp2, bool sync)
        {
            Check(device, otp1, device.Pin, sync);
            if (!string.IsNullOrEmpty(otp2))
            {
                Check(device, otp2, device.Pin, false);
            }
            device.Activated = true;
        }

        /// <summary>
        /// The URL that activates the token, for a QR code
        /// </summary>
        public static string ActivationUri(string baseUrl, StoredDevice device, string accountName)
        {
            return baseUrl + "ProvisionDevice.aspx?DID=" + HttpUtility.UrlEncode(device.TokenId) + "&ACN=" + HttpUtility.UrlEncode(accountName);
        }

        public PushRequest Push(StoredUser user, string what)
        {
            PushRequest request = new PushRequest { Id = NextId(), ReqId = RandomHex(16), Username = user.Login };
            PushRequests.Add(request);
            Send(what + " to " + user.Login + "'s app: request id " + request.Id + ", appReqId " + request.ReqId);
            return request;
        }

        public void Log(string message, int resultCode)
        {
            EventLog.Add(Tuple.Create(message, resultCode));
        }

        /// <summary>
        /// Writes what a real server would mail, text or push as one line on the console
        /// </summary>
        public void Send(string what)
        {
            Console.WriteLine("AuthServer stand-in sends " + what);
        }
    }
}
