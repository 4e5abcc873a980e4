namespace MelbeTor.Crypto;

/// <summary>
/// Kinds of OATH token that FormMain computes codes for.
/// The first five take MelbeTor.OtpType's numbers, as provisioned.
/// </summary>
public static class OathHardwareType
{
    public const int HMAC_EVENT_VALUE = 0;
    public const int HMAC_TIME_VALUE = 1;
    public const int HMAC_PIN_TIME_VALUE = 2;
    public const int OCRA_MAKE_SCREEN = 3;
    public const int OCRA_MAKE_SCREEN_PIN = 4;
    /// <summary>
    /// The SHA-256 kinds are numbered after the five shared with OtpType, so each value still
    /// selects exactly one kind.
    /// </summary>
    public const int HMAC_EVENT_VALUE_SHA256 = 5;
    public const int HMAC_TIME_VALUE_SHA256 = 6;
    public const int HMAC_PIN_TIME_VALUE_SHA256 = 7;
}
