/*
 * Push delivery modes valued 0 to 4; PushSmsQuestion, 0, is default.
 */
namespace MelbeTor;

public enum SendPushMessageDeliveryMethods
{
    PushSmsQuestion = 0,
    PushAppFidoU2F = 1,
    PushAppQuestion = 2,
    PushOtp = 3,
    PushVoice = 4
}
