/*
 * Groups the numeric codes of the API's enumerations as enums nested in one class. The number of
 * each member is what gets sent or read, so renumbering a member changes its meaning on the wire.
 */
namespace QuariVo
{
    /// <summary>
    /// Enumerations sent to and read from the AuthServer REST API
    /// </summary>
    public class Constants
    {
        public enum PushMobileOsType
        {
            Android = 0,
            Ios = 1
        }

        public enum DeviceUsage
        {
            Otp = 0,
            Push = 1
        }

        public enum DevicePushAuthentication
        {
            None = 0,
            Tap = 1
        }

        /// <summary>
        /// Sms is 2 here but 0 in SendOtpDeliveryMethods, so these enums can't be converted into
        /// each other by number.
        /// </summary>
        public enum NotificationTransport
        {
            None = 0,
            Email = 1,
            Sms = 2
        }

        /// <summary>
        /// Event through OcraAndPin take 0 to 4, the same numbers as OathHardwareType's first five
        /// constants. The DynamicCvc kinds jump to 10 to 12, while OathHardwareType uses 5 to 7 for
        /// its SHA-256 kinds.
        /// </summary>
        public enum OTPTypes
        {
            Event = 0,
            Time = 1,
            TimeAndPasssword = 2,
            Ocra = 3,
            OcraAndPin = 4,
            DynamicCvcEvent = 10,
            DynamicCvcTime = 11,
            DynamicCvcTimeAndPasssword = 12
        }

        public enum AuthenticationDirectory
        {
            SyleLio = 0
        }

        /// <summary>
        /// These members have no explicit numbers, so they count from 0 in declaration order, and
        /// reordering them changes their values. The same holds for AdminRoleEnum.
        /// </summary>
        public enum FindUserFilterType
        {
            Email,
            Name,
            LoginName,
            Raw
        }

        public enum SendOtpDeliveryMethods
        {
            Sms = 0,
            Email = 1,
            Call = 2
        }

        public enum SendPushMessageDeliveryMethods
        {
            PushSmsQuestion = 0,
            PushAppFidoU2F = 1,
            PushAppQuestion = 2,
            PushOtp = 3,
            PushVoice = 4
        }

        public enum AdminRoleEnum
        {
            None,
            Administrator
        }
    }
}
