// Stand-in for the auth server, which this project can't have: see README.md.
namespace AuthServer
{
    /// <summary>
    /// A token: its secrets (hex), kind (MelbeTor.OtpType), counters and state
    /// </summary>
    public class StoredDevice
    {
        public int Id;
        public string TokenId;
        public string PrintedSerialNumber;
        public string Alias = string.Empty;
        public string Username = string.Empty;
        public int DeviceType;
        public int OtpType;
        public int OtpLength = 6;
        public int WindowSize = 30;
        public long StartingCounter;
        public long Counter;
        public string SecretKey;
        public string SecretKeyOcraClient = string.Empty;
        public string SecretKeyOcraServer = string.Empty;
        public string Pin = string.Empty;
        public bool Enabled = true;
        public bool Activated;
    }
}
