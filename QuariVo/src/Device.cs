/*
 * Holds one device's fields as plain settable properties with no checks, keeping the numeric codes
 * as short or int and the identifiers as strings.
 */
namespace QuariVo
{
    /// <summary>
    /// A user's device (token), filled by FindUser and FindDeviceByTokenId
    /// </summary>
    public class Device
    {
        public string PrintedSerialNumber { get; set; }
        public short DeviceType { get; set; }
        public int OtpType { get; set; }
        public int OtpLength { get; set; }
        public short Status { get; set; }
        public string TokenID { get; set; }
        public short ActivationStatus { get; set; }
        public string TokenAlias { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }
    }
}
