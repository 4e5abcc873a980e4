/*
 * OTP kinds; the dynamic CVC values start at 10, after a gap.
 */
namespace MelbeTor;

public enum OtpType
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
