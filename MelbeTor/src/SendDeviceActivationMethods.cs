/*
 * Device activation channels; Sms is 0, so it is the default.
 */
namespace MelbeTor;

public enum SendDeviceActivationMethods
{
    Sms = 0,
    Email = 1
}
