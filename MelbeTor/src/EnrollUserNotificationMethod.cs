/*
 * Enrollment notification choices; None is 0, the enum's default value.
 */
namespace MelbeTor;

public enum EnrollUserNotificationMethod
{
    None = 0,
    Email = 1,
    Sms = 2
}
