/*
 * Runs the client's calls against an in-process auth server that one fixture gives the whole
 * class. Before each test the constructor enrols a new company and keeps its account login and
 * password, which later calls pass as partner credentials. Enroll then enrols a user with one
 * token and fetches its provision data. The token's hex secret lets a test compute the codes the
 * server expects with the OATH routines. The tests cover enrolment, OTP checks, event token
 * activation and resynchronisation, pushes, transactions and OCRA challenges.
 */
using MelbeTor;
using MelbeTor.Crypto;
using Xunit;

namespace Security.Tests;

/// <summary>
/// SyleLioClient's .aspx calls against the stand-in
/// </summary>
public class SyleLioClientTests : IClassFixture<AuthServerFixture>
{
    private readonly string _url;
    private readonly SyleLioClient _client = new SyleLioClient();
    private readonly string _login;
    private readonly string _password;

    /// <summary>
    /// xUnit runs this constructor before every test, so each test enrols its own company; the Guid
    /// suffix makes that argument distinct on the shared server.
    /// </summary>
    public SyleLioClientTests(AuthServerFixture server)
    {
        _url = server.Url;
        SyleLioClientResponseEnrollCompany company = _client.EnrollCompany(_url, null, null, "Acme", "acme.example",
            "Ann", "Lee", "acme-" + System.Guid.NewGuid().ToString("N"), "ann@acme.example", "5550100", DeviceType.Desktop);
        Assert.Equal(0, company.ErrorCode);
        _login = company.AccountLogin;
        _password = company.AccountPassword;
    }

    /// <summary>
    /// Enrols a user with one token and gives the token's provision data
    /// </summary>
    private ProvisionDevice Enroll(string user, OtpType otpType)
    {
        // Every user gets the password "secret", which the provision call below needs. The 6 and
        // 30 match the length and step that TimeCode uses.
        SyleLioClientResponseEnrollUser enrolled = _client.EnrollUser(_url, _login, _password, "Bo", "Ek", user, "secret",
            user + "@acme.example", "5550101", DeviceType.Desktop, otpType, 6, 30, null, null, false, EnrollUserNotificationMethod.Email);
        Assert.Equal(0, enrolled.ErrorCode);

        // Provision data is fetched with the user's own name and password, not the partner
        // account, for the device id returned by enrolment.
        SyleLioClientResponseGetDeviceProvisionData provision = _client.GetDeviceProvisionData(_url, user, "secret", enrolled.DeviceId);
        Assert.Equal(0, provision.ErrorCode);
        return provision.ProvisionDeviceData;
    }

    /// <summary>
    /// Turns the hex secret into bytes and runs HOTP on the current counter for a step of 30,
    /// giving a 6-digit code.
    /// </summary>
    private static string TimeCode(ProvisionDevice device)
    {
        return new OathAuthenticationApi().Hotp(Util.HexToByte(device.SecretKey), Util.GetCurrentTimeCounter(0, 30), false, 6);
    }

    [Fact]
    public void EnrolmentGivesProvisioningDataAndQrCodeAndAWrongAccountIsRefused()
    {
        ProvisionDevice device = Enroll("carl", OtpType.Time);

        // A time token reports OtpType "1" and a 40 hex character secret, which is 20 bytes; its
        // OCRA client secret is empty.
        Assert.Equal("1", device.OtpType);
        Assert.Equal("6", device.OtpLength);
        Assert.Equal(40, device.SecretKey.Length);
        Assert.Equal(_url, device.AuthServerUrl);
        Assert.Equal(string.Empty, device.SecretKeyOcraClient);
        Assert.Contains("ProvisionDevice.aspx", _client.ProvisionQrCode(_url, _login, _password, "carl", "Acme").QrCodeUrl);

        // A wrong partner password and a wrong user password give different error codes.
        Assert.Equal((short)ErrorCodes.PartnerLoginFailed, _client.FindUser(_url, _login, "wrong", "carl").ErrorCode);
        Assert.Equal((short)ErrorCodes.PartnerUserLoginFailed, _client.GetDeviceProvisionData(_url, "carl", "wrong", device.PrintedSerialNumber).ErrorCode);

        // Enrolling the name carl a second time fails, and the message names that user.
        SyleLioClientResponseEnrollUser taken = _client.EnrollUser(_url, _login, _password, "Cy", "Ek", "carl", "secret",
            "cy@acme.example", "5550102", DeviceType.Desktop, OtpType.Time, 6, 30, null, null, false, EnrollUserNotificationMethod.Email);
        Assert.Equal((short)ErrorCodes.EnrollUserFailed, taken.ErrorCode);
        Assert.Contains("carl", taken.ErrorMsg);
    }

    [Fact]
    public void OtpIsCheckedGoodAndBad()
    {
        ProvisionDevice device = Enroll("dora", OtpType.Time);

        Assert.Equal(0, _client.ValidateOtp(_url, _login, _password, "dora", TimeCode(device), device.PrintedSerialNumber).ErrorCode);
        Assert.Equal((short)ErrorCodes.OtpInvalid, _client.ValidateOtp(_url, _login, _password, "dora", "000000", device.PrintedSerialNumber).ErrorCode);
    }

    [Fact]
    public void EventTokenIsActivatedThenSynchronisedFarAhead()
    {
        ProvisionDevice device = Enroll("emil", OtpType.Event);
        OathAuthenticationApi api = new OathAuthenticationApi();
        byte[] secret = Util.HexToByte(device.SecretKey);

        // Activation takes the two consecutive codes for counters 1 and 2.
        Assert.Equal(0, _client.ActivateDevice(_url, _login, _password, "emil", api.Hotp(secret, 1, false, 6), api.Hotp(secret, 2, false, 6), device.PrintedSerialNumber).ErrorCode);
        // A code for counter 60 is refused on its own, but the consecutive pair 60 and 61
        // resynchronises the token, so 62 is then accepted.
        Assert.Equal((short)ErrorCodes.OtpInvalid, _client.ValidateOtp(_url, _login, _password, "emil", api.Hotp(secret, 60, false, 6), device.PrintedSerialNumber).ErrorCode);
        Assert.Equal(0, _client.SynchronizeDevice(_url, _login, _password, "emil", api.Hotp(secret, 60, false, 6), api.Hotp(secret, 61, false, 6), device.PrintedSerialNumber).ErrorCode);
        Assert.Equal(0, _client.ValidateOtp(_url, _login, _password, "emil", api.Hotp(secret, 62, false, 6), device.PrintedSerialNumber).ErrorCode);

        // The trailing 3 asks for offline codes: after 63 validates, the codes for counters 64, 65
        // and 66 come back joined by commas.
        SyleLioClientResponseValidate offline = _client.ValidateOtp(_url, _login, _password, "emil", api.Hotp(secret, 63, false, 6), device.PrintedSerialNumber, 3);
        Assert.Equal(0, offline.ErrorCode);
        Assert.Equal(string.Join(",", api.Hotp(secret, 64, false, 6), api.Hotp(secret, 65, false, 6), api.Hotp(secret, 66, false, 6)), offline.OfflineCodes);
    }

    [Fact]
    public void ServerTimeAndUsersDevices()
    {
        Enroll("finn", OtpType.Time);

        // Server time must be within 5 of the local Unix time, which allows for the call's delay
        // and any clock drift.
        Assert.InRange(_client.GetServerTime(_url).ServerTime, Util.GetCurrentUnixTime() - 5, Util.GetCurrentUnixTime() + 5);
        // After one enrolment the user's Devices field reads "1", and an unknown user gives the
        // same code as a wrong user password.
        Assert.Equal("1", _client.FindUser(_url, _login, _password, "finn").Devices);
        Assert.Equal((short)ErrorCodes.PartnerUserLoginFailed, _client.FindUser(_url, _login, _password, "nobody").ErrorCode);
    }

    [Fact]
    public void PushAndTransactionUpdatedWithTheRightAndAWrongApprovalCode()
    {
        Enroll("gina", OtpType.Time);

        Assert.NotEmpty(_client.SendPush(_url, _login, _password, "gina", null, SendPushMessageDeliveryMethods.PushAppQuestion, "Bank", "gina", "Login", "bank.example").PushToken);

        // The approval code has six digits. A prefixed code and an unknown reference are each
        // refused with their own code before the right pair succeeds.
        string approval = _client.CreateUserTransaction(_url, _login, _password, "gina", "Pay 10", "REF-1", false, false).ApprovalCode;
        Assert.Matches("^[0-9]{6}$", approval);
        Assert.Equal((short)ErrorCodes.UpdateTransactionApprovalCodeMissmatch, _client.UpdateTransactionStatus(_url, _login, _password, "gina", "x" + approval, "REF-1", false, false, true).ErrorCode);
        Assert.Equal((short)ErrorCodes.UpdateTransactionReferenceCodeNotFound, _client.UpdateTransactionStatus(_url, _login, _password, "gina", approval, "REF-2", false, false, true).ErrorCode);
        Assert.Equal(0, _client.UpdateTransactionStatus(_url, _login, _password, "gina", approval, "REF-1", false, false, true).ErrorCode);
    }

    [Fact]
    public void ServerChallengeOnlyForAnOcraToken()
    {
        ProvisionDevice ocra = Enroll("hugo", OtpType.Ocra);
        ProvisionDevice time = Enroll("ida", OtpType.Time);

        // Only the OCRA token gets a six-digit server challenge; the time token is refused.
        Assert.Matches("^[0-9]{6}$", _client.CreateServerChallenge(_url, _login, _password, "hugo", ocra.PrintedSerialNumber).OcraServerCode);
        Assert.Equal((short)ErrorCodes.DeviceIsNotAChallengeDevice, _client.CreateServerChallenge(_url, _login, _password, "ida", time.PrintedSerialNumber).ErrorCode);

        OathAuthenticationApi api = new OathAuthenticationApi();
        // The OCRA question is the 10-digit HOTP of the server secret followed by that of the
        // client secret, both at the current counter, so it has 20 digits.
        long counter = Util.GetCurrentTimeCounter(0, 30);
        string question = api.Hotp(Util.HexToByte(ocra.SecretKeyOcraServer), counter, false, 10) + api.Hotp(Util.HexToByte(ocra.SecretKeyOcraClient), counter, false, 10);
        // With an offline count of 2, the reply holds a new six-digit server code and two offline
        // codes joined by a comma.
        SyleLioClientResponseValidate offline = _client.ValidateOtp(_url, _login, _password, "hugo",
            api.GenerateOcra("OCRA-1:HOTP-SHA1-6:QN10", ocra.SecretKey, "", question, "", "", ""), ocra.PrintedSerialNumber, 2);
        Assert.Equal(0, offline.ErrorCode);
        Assert.Matches("^[0-9]{6}$", offline.OcraServerCode);
        Assert.Matches("^[0-9]{6},[0-9]{6}$", offline.OfflineCodes);
    }
}
