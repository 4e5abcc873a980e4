/*
 * Device kinds with fixed values 0 to 11; None uses -1, below that range.
 */
namespace MelbeTor;

public enum DeviceType
{
    None = -1,
    Fob = 0,
    Desktop = 1,
    Blackberry = 2,
    SmartPhone = 3,
    ElectronicCard = 4,
    SmartCard = 5,
    MatrixCard = 6,
    MobileSms = 7,
    Android = 8,
    Ios = 9,
    MobileVoice = 10,
    MobileVoiceNoOtp = 11
}
