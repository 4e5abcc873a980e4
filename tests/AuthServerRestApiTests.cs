/*
 * Runs AuthServerRestApi's calls as real JSON requests against the server that AuthServerFixture
 * hosts at JsonEndPoint, checking both returned values and the ErrorCode and ErrorMsg left on the
 * api object. The fixture is shared by the whole class, so one server and all its stored users
 * live through every test, and each test uses login names no other test uses. Helpers add users
 * and tokens with one fixed hex secret and compute the matching time code locally with
 * OathAuthenticationApi. A console capture lets tests read the codes and links the in-process
 * server writes out. Two tests aim fresh api objects at a closed port and at an HTML-only listener
 * to check how failures are reported.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using MelbeTor;
using MelbeTor.Crypto;
using QuariVo;
using Xunit;

namespace Security.Tests;

/// <summary>
/// AuthServerRestApi's JSON calls against the stand-in
/// </summary>
public class AuthServerRestApiTests : IClassFixture<AuthServerFixture>
{
    /// <summary>
    /// Hex secret given to every token these tests add; TimeCode and the local Hotp calls use the
    /// same bytes, so the codes they compute fit the server's tokens.
    /// </summary>
    private const string Secret = "3132333435363738393031323334353637383930";
    private readonly AuthServerFixture _server;
    private readonly AuthServerRestApi _api;

    public AuthServerRestApiTests(AuthServerFixture server)
    {
        _server = server;
        // xUnit builds a new class instance for each test, so each test gets its own api object
        // and its ErrorCode and TracingOn settings, while the server behind JsonEndPoint stays
        // shared.
        _api = new AuthServerRestApi(server.JsonEndPoint);
    }

    private void AddUser(string username)
    {
        Assert.True(_api.AddUser(username, "pw1", "Ann", "Lee", username + "@example.org", "5550100", Constants.NotificationTransport.Email), _api.ErrorMsg);
    }

    private void AddToken(string username, string psn, Constants.OTPTypes otpType, string pin = "")
    {
        // Registers a token under the serial number psn with the shared Secret, so TimeCode's
        // codes fit it; pin stays empty unless a PIN type needs one.
        Assert.True(_api.AddOathTokenEx(username, psn, pin, Secret, 1, (short)otpType, 30, 0,
            Constants.DeviceUsage.Otp, Constants.DevicePushAuthentication.None, Constants.NotificationTransport.Email), _api.ErrorMsg);
    }

    private static string TimeCode(long offset = 0)
    {
        // Six-digit code for the current 30-second step moved by offset whole steps; for example
        // offset 20 is 600 seconds ahead and offset 0 is the code valid now.
        return new OathAuthenticationApi().Hotp(Util.HexToByte(Secret), Util.GetCurrentTimeCounter(0, 30) + offset, false, 6);
    }

    /// <summary>
    /// What the stand-in writes on its console during the call
    /// </summary>
    private static string Console(Action call)
    {
        // Console output is process-wide, so the old writer is kept and restored in finally; an
        // assertion failing inside call still leaves the console as it was.
        TextWriter console = System.Console.Out;
        StringWriter captured = new StringWriter();
        System.Console.SetOut(captured);
        try
        {
            call();
        }
        finally
        {
            System.Console.SetOut(console);
        }
        return captured.ToString();
    }

    private static int FreePort()
    {
        // Port 0 makes the OS pick an unused loopback port; stopping the probe at once leaves a
        // port number on which nothing is listening.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    [Fact]
    public void UsersAreAddedFoundValidatedChangedAndDeleted()
    {
        AddUser("kim");
        // A second AddUser with an existing login must fail whatever the other fields are.
        Assert.False(_api.AddUser("kim", "pw1", "A", "B", "c", "d", Constants.NotificationTransport.Sms));

        User user = _api.FindUser("kim");
        Assert.Equal("kim@example.org", user.Email);
        Assert.Equal("5550100", user.CellPhone);
        Assert.Empty(user.Devices);
        // With true as the second argument, FindUser finds the user by email address instead of
        // login.
        Assert.Equal("kim", _api.FindUser("kim@example.org", true).LoginName);
        Assert.Contains(_api.FindUsers("kim@example.org", Constants.FindUserFilterType.Email), u => u.LoginName == "kim");

        Assert.True(_api.ValidateUser("kim", "pw1", out string sessionToken, out Constants.AdminRoleEnum userRole), _api.ErrorMsg);
        Assert.NotEmpty(sessionToken);
        Assert.Equal(Constants.AdminRoleEnum.None, userRole);
        Assert.False(_api.ValidateUser("kim", "wrong", out _, out _));
        // A wrong password leaves PartnerUserLoginFailed in ErrorCode.
        Assert.Equal((int)ErrorCodes.PartnerUserLoginFailed, _api.ErrorCode);

        Assert.True(_api.ChangeUserPassword("kim", "pw2", "a@example.org", "A", "s", "b", false), _api.ErrorMsg);
        Assert.True(_api.ValidateUser("kim", "pw2", out _, out _));

        Assert.True(_api.DeleteUser("kim"), _api.ErrorMsg);
        // After DeleteUser, FindUser gives null instead of failing with an exception.
        Assert.Null(_api.FindUser("kim"));
    }

    [Fact]
    public void TokensAreAddedFoundDisabledActivatedSynchronisedAndDeleted()
    {
        AddUser("lena");
        AddToken("lena", "PSN-L1", Constants.OTPTypes.Time);

        // Looked up by the serial number passed to AddToken; the TokenID it carries is what the QR
        // and activation checks below look for.
        Device device = _api.FindDeviceByTokenId("PSN-L1", null);
        Assert.Equal("lena", device.Username);
        Assert.Equal((int)OtpType.Time, device.OtpType);
        Assert.Equal(device.TokenID, _api.FindUser("lena").Devices.Single().TokenID);

        Assert.True(_api.UpdateDeviceStatus("lena", "PSN-L1", false), _api.ErrorMsg);
        // While disabled, even the correct current code is refused, with DeviceDiabled in
        // ErrorCode; the token is enabled again before activation.
        Assert.False(_api.ValidateOtp("lena", TimeCode(), "PSN-L1"));
        Assert.Equal((int)ErrorCodes.DeviceDiabled, _api.ErrorCode);
        Assert.True(_api.UpdateDeviceStatus("lena", "PSN-L1", true), _api.ErrorMsg);

        // Both codes are the current step's; afterwards the device reports ActivationStatus 1.
        Assert.True(_api.ActivateOtpDevice("lena", TimeCode(), TimeCode(), 2, "PSN-L1"), _api.ErrorMsg);
        Assert.Equal(1, _api.FindDeviceByTokenId("PSN-L1", null).ActivationStatus);
        // Codes 20 and 21 steps ahead must be refused, while a code 5 steps ahead together with
        // the current one must be accepted.
        Assert.False(_api.SyncOtp("lena", TimeCode(20), TimeCode(21), 2, "PSN-L1"));
        Assert.True(_api.SyncOtp("lena", TimeCode(5), TimeCode(), 2, "PSN-L1"), _api.ErrorMsg);

        // The returned chart URL must carry the escaped TokenID, and the activation URI must sit
        // on the server's own URL.
        Assert.Contains(Uri.EscapeDataString(device.TokenID), _api.GetDeviceQrCode("lena", "PSN-L1", "Acme", "https://chart.example/?q=", out string activationUri));
        Assert.StartsWith(_server.Url, activationUri);
        // SendTokenActivation's message goes to the console, so the capture must contain the
        // token's id.
        Assert.Contains(device.TokenID, Console(() => Assert.True(_api.SendTokenActivation("lena", "PSN-L1", _server.Url, Constants.NotificationTransport.Sms), _api.ErrorMsg)));

        Assert.True(_api.DeleteToken("lena", "PSN-L1"), _api.ErrorMsg);
        Assert.Null(_api.FindDeviceByTokenId("PSN-L1", null));
        Assert.Equal((int)ErrorCodes.DeviceNotFound, _api.ErrorCode);
        // Deleting again fails with DeviceNotFound, the same code the lookup after deletion
        // leaves.
        Assert.False(_api.DeleteToken("lena", "PSN-L1"));
        Assert.Equal((int)ErrorCodes.DeviceNotFound, _api.ErrorCode);
    }

    [Fact]
    public void VerifyMethodsAndDeviceByTypeAreFoundForAUser()
    {
        AddUser("vera");
        AddToken("vera", "PSN-V1", Constants.OTPTypes.Time);

        Assert.True(_api.GetVerifyMethods("vera", "PSN-V1", out string[] methods), _api.ErrorMsg);
        // For a user with one time token the methods come back in exactly this order.
        Assert.Equal(new[] { "otp", "sms", "email" }, methods);

        // Type 1 is the value AddToken passes right after the secret, so it finds PSN-V1, while
        // Android finds nothing and gives null.
        Assert.Equal("PSN-V1", _api.FindDeviceByType("vera", 1).PrintedSerialNumber);
        Assert.Null(_api.FindDeviceByType("vera", (int)DeviceType.Android));
    }

    [Fact]
    public void OtpsAreValidatedInPinModeAndSent()
    {
        AddUser("mia");
        AddToken("mia", "PSN-M1", Constants.OTPTypes.TimeAndPasssword, "4321");
        // Code for a TimeAndPasssword token: the Hotp overload that also takes the PIN, for the
        // current step.
        string pinCode = new OathAuthenticationApi().Hotp(Util.HexToByte(Secret), Util.GetCurrentTimeCounter(0, 30), "4321", false, 6);

        Assert.True(_api.ValidateOtpPinMode("mia", pinCode, "4321", "PSN-M1"), _api.ErrorMsg);
        // The same code with a different PIN is refused.
        Assert.False(_api.ValidateOtpPinMode("mia", pinCode, "1111", "PSN-M1"));
        Assert.True(_api.ValidateOtp("mia", pinCode, "PSN-M1"), _api.ErrorMsg);
        // ValidateOtp accepts the PIN-bearing code, but a plain time code without the PIN fails
        // with OtpInvalid.
        Assert.False(_api.ValidateOtp("mia", TimeCode(), "PSN-M1"));
        Assert.Equal((int)ErrorCodes.OtpInvalid, _api.ErrorCode);

        string sent = Console(() => Assert.True(_api.SendOtp("mia", Constants.SendOtpDeliveryMethods.Email), _api.ErrorMsg));
        // The console message holds "code" and six digits; the regex takes those digits, and the
        // server must accept them for the token.
        Assert.True(_api.ValidateOtp("mia", Regex.Match(sent, "code ([0-9]{6})").Groups[1].Value, "PSN-M1"), _api.ErrorMsg);

        AddUser("noah");
        // noah has no token, so SendOtp fails with NoDevicesDefined unless the third argument true
        // is passed.
        Assert.False(_api.SendOtp("noah", Constants.SendOtpDeliveryMethods.Sms));
        Assert.Equal((int)ErrorCodes.NoDevicesDefined, _api.ErrorCode);
        Assert.True(_api.SendOtp("noah", Constants.SendOtpDeliveryMethods.Sms, true), _api.ErrorMsg);
    }

    [Fact]
    public void PushIsSentTappedAndAuthenticatedAndPushDevicesProvisionedAndDeleted()
    {
        AddUser("olga");
        AddToken("olga", "PSN-O1", Constants.OTPTypes.Time);

        Assert.True(_api.SendPushMessage("olga", Constants.SendPushMessageDeliveryMethods.PushAppQuestion, "acct", "olga", "Bank", "Login", "bank.example", out string pushToken), _api.ErrorMsg);
        // The push request is not authenticated until a tap response is posted for its pushToken.
        Assert.False(_api.IsPushUserAuthenticated("olga", pushToken));
        Assert.True(_api.SendTapAuthPushNotificationResponse(pushToken, 1, 0, string.Empty), _api.ErrorMsg);
        Assert.True(_api.IsPushUserAuthenticated("olga", pushToken), _api.ErrorMsg);

        Assert.NotEmpty(_api.ProvisionPushDevice("olga", "pw1", "PSN-O1", Constants.PushMobileOsType.Android, "Pixel", "fcm-1", "bank.example"));
        Assert.True(_api.DeletePushMobileUserDevice("olga", Constants.PushMobileOsType.Android, "bank.example", "Pixel", "fcm-1"), _api.ErrorMsg);
        // A second delete of the same push device fails because it is already gone.
        Assert.False(_api.DeletePushMobileUserDevice("olga", Constants.PushMobileOsType.Android, "bank.example", "Pixel", "fcm-1"));
    }

    [Fact]
    public void SessionTokensAreCreatedCheckedTracedToTheirAccountAndDeleted()
    {
        AddUser("paul");

        Assert.False(_api.CreateMobileSessionToken("paul", "wrong", 5, out _, out string errorCode, out string errorMessage));
        // A wrong password gives the error code as the string "9001" and a non-empty message
        // through the out parameters.
        Assert.Equal("9001", errorCode);
        Assert.NotEmpty(errorMessage);
        Assert.True(_api.CreateMobileSessionToken("paul", "pw1", 5, out string sessionToken, out _, out _), _api.ErrorMsg);
        Assert.True(_api.CheckMobileSessionToken(sessionToken), _api.ErrorMsg);
        Assert.Equal("paul", _api.FindAccountByMobileSessionToken(sessionToken).Username);
        Assert.True(_api.DeleteSessionToken(sessionToken), _api.ErrorMsg);
        // Once deleted, the session token neither checks nor leads to an account.
        Assert.False(_api.CheckMobileSessionToken(sessionToken));
        Assert.Null(_api.FindAccountByMobileSessionToken(sessionToken));
    }

    [Fact]
    public void SecurityKeysArePreSignedRenamedDeletedAndStaleOnesDropped()
    {
        Assert.True(_api.AddU2FUser("rita", "pw1", "Rita", "Ro", "rita@example.org", "5550102", Constants.NotificationTransport.Email), _api.ErrorMsg);
        Assert.True(_api.AddU2FToken("rita", 1, Constants.NotificationTransport.Email, Constants.OTPTypes.Event, "Yubi"), _api.ErrorMsg);
        Assert.True(_api.AddU2FToken("rita", 1, Constants.NotificationTransport.Email, Constants.OTPTypes.Event, "Spare"), _api.ErrorMsg);

        U2FKeys[] keys = _api.GetKeys("rita", null, "https://app.example");
        // GetKeys lists the keys in the order they were added, each with the AppId passed in.
        Assert.Equal(new[] { "Yubi", "Spare" }, keys.Select(k => k.SecurityKeyName));
        Assert.Equal("https://app.example", keys[0].AppId);

        Assert.True(_api.UpdateDeviceUserDefinedName("rita", keys[0].Id, "Desk key"), _api.ErrorMsg);
        // Deleting by the new name works once; the second attempt finds no such key.
        Assert.True(_api.DeleteKey("rita", "Desk key", "https://app.example"), _api.ErrorMsg);
        Assert.False(_api.DeleteKey("rita", "Desk key", "https://app.example"));

        // The key's name also shows up as its device's TokenAlias, which gives Spare's serial
        // number; disabling that device makes its key stale, and since Desk key is already
        // deleted, no keys remain.
        string sparePsn = _api.FindUser("rita").Devices.Single(d => d.TokenAlias == "Spare").PrintedSerialNumber;
        Assert.True(_api.UpdateDeviceStatus("rita", sparePsn, false), _api.ErrorMsg);
        Assert.True(_api.DeleteStaleKeys("rita"), _api.ErrorMsg);
        Assert.Empty(_api.GetKeys("rita", null, "https://app.example"));
    }

    [Fact]
    public void SystemTimeAndServerChallenge()
    {
        Assert.True(_api.GetSystemTime(out long systemTime), _api.ErrorMsg);
        // The server runs on this machine, so its Unix time must be within five seconds of the
        // local one.
        Assert.InRange(systemTime, Util.GetCurrentUnixTime() - 5, Util.GetCurrentUnixTime() + 5);

        AddUser("sam");
        AddToken("sam", "PSN-S1", Constants.OTPTypes.Ocra);
        Assert.True(_api.CreateServerChallenge("sam", "PSN-S1", out string serverChallengeCode), _api.ErrorMsg);
        // An Ocra token gets a server challenge of exactly six digits.
        Assert.Matches("^[0-9]{6}$", serverChallengeCode);
    }

    [Fact]
    public void DirectoryAndEventLogAreSynchronised()
    {
        DirectorySyncUser[] adusers = { new DirectorySyncUser { LoginName = "tom", FirstName = "Tom", LastName = "Tu", Email = "tom@example.org", CellPhone = "5550103" } };

        Assert.True(_api.SyncDirectory(adusers, 1, true), _api.ErrorMsg);
        Assert.Equal("Tu", _api.FindUser("tom").LastName);

        bool found = false;
        while (_api.SyncEventLog(out EventSyncItem item))
        {
            // Reads the event log until SyncEventLog returns false; with a shared server, other
            // tests' events may come first, so any item starting with directory_sync_start counts.
            found |= item.Message.StartsWith("directory_sync_start");
        }
        Assert.True(found);
        // The read that ends the loop leaves SyncEventLogNothingToSync in ErrorCode.
        Assert.Equal((int)ErrorCodes.SyncEventLogNothingToSync, _api.ErrorCode);
    }

    [Fact]
    public void RecoveryEmailCarriesTheCodesThatChangeThePassword()
    {
        AddUser("uma");

        string sent = Console(() => Assert.True(_api.SendRecoveryEmail("uma@example.org", "a@example.org", "A", "Reset", "Body", "https://reset.example/", false), _api.ErrorMsg));
        // The link on the console carries the two hex codes as rid and mid; group 1 is rid, group
        // 2 is mid.
        Match codes = Regex.Match(sent, "rid=([0-9A-F]+)&mid=([0-9A-F]+)");

        // A wrong mid of "00" is refused; only the pair from the email changes the password to
        // pw2.
        Assert.False(_api.PasswordRecoveryChangePassword(codes.Groups[1].Value, "00", "pw2", "a@example.org", "A", "s", "b", false));
        Assert.True(_api.PasswordRecoveryChangePassword(codes.Groups[1].Value, codes.Groups[2].Value, "pw2", "a@example.org", "A", "s", "b", false), _api.ErrorMsg);
        Assert.True(_api.ValidateUser("uma", "pw2", out _, out _), _api.ErrorMsg);
    }

    [Fact]
    public void EndpointWhereNothingListensGives9998()
    {
        AuthServerRestApi api = new AuthServerRestApi("http://127.0.0.1:" + FreePort() + "/REST/OathServer.aspx");

        Assert.False(api.GetSystemTime(out long systemTime));
        // With nothing listening, the call fails with 9998 and sets systemTime to -1.
        Assert.Equal(9998, api.ErrorCode);
        Assert.Equal(-1, systemTime);
    }

    [Fact]
    public void EndpointThatAnswersHtmlIsRefusedEveryTime()
    {
        HttpListener html = new HttpListener();
        html.Prefixes.Add("http://127.0.0.1:" + FreePort() + "/");
        html.Start();
        // Background thread, so it can't keep the test process alive; every request gets an empty
        // text/html answer, and html.Close makes GetContext throw, which the empty catch turns
        // into the end of the loop.
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = html.GetContext();
                    context.Response.ContentType = "text/html";
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
            }
        }) { IsBackground = true }.Start();
        AuthServerRestApi api = new AuthServerRestApi(html.Prefixes.Single() + "REST/OathServer.aspx");

        // Three calls in a row, each of which must be refused with the same "Bad request. See
        // log." ending.
        for (int call = 0; call < 3; call++)
        {
            Assert.False(api.GetSystemTime(out _));
            Assert.EndsWith("Bad request. See log.", api.ErrorMsg);
        }
        html.Close();
    }

    [Fact]
    public void TracingOnWritesTheTraceFile()
    {
        // One trace file per local day, in a Trace folder under the current directory.
        string traceFile = Path.Combine(Directory.GetCurrentDirectory(), "Trace\\", "api_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
        // Deleted first so a file from an earlier run can't satisfy the checks below.
        File.Delete(traceFile);

        _api.GetSystemTime(out _);
        // Tracing is off by default, so no file is written.
        Assert.False(File.Exists(traceFile));

        _api.TracingOn = true;
        _api.GetSystemTime(out _);
        Assert.Contains("get_system_time", File.ReadAllText(traceFile));

        AuthServerRestApi account = new AuthServerRestApi("acme", "acme-key", _server.JsonEndPoint) { TracingOn = true };
        account.DeleteToken("nobody", "PSN-X");
        Assert.Contains("delete_device", File.ReadAllText(traceFile));
        // The account constructor's key must not end up in the trace.
        Assert.DoesNotContain("acme-key", File.ReadAllText(traceFile));

        // The barrier lets all 20 threads go at once, so their WriteTraceFile calls overlap; each
        // of the 20 lines must still appear, each with "|" before its message.
        Barrier together = new Barrier(20);
        Thread[] writers = Enumerable.Range(0, 20).Select(line => new Thread(() =>
        {
            together.SignalAndWait();
            _api.WriteTraceFile("", "together {0}", line);
        })).ToArray();
        Array.ForEach(writers, writer => writer.Start());
        Array.ForEach(writers, writer => writer.Join());
        Assert.Equal(20, File.ReadAllLines(traceFile).Count(l => l.Contains("|together ")));
    }
}
