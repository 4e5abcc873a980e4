/*
 * OTP delivery channels with fixed values; Sms is 0, the default.
 */
namespace MelbeTor;

public enum SendOtpDeliveryMethods
{
    Sms = 0,
    Email = 1,
    Call = 2
}
