/*
 * Drives the desktop authenticator's forms in-process against the fixture's server, calling
 * private fields and handlers through TestSupport. Activate registers a user and token through the
 * REST api, then fills in and clicks FormProvisionDevice, which stores the token locally under its
 * friendly name. Other tests open FormMain, read the code from its labelOTP label, and ask the
 * server to validate it, so both sides must derive the same code from the shared hex secret.
 * TestSupport.UseNewAppData runs in the constructor, before any form is built, once for each test.
 */
using System;
using System.Windows.Forms;
using DesktopAuthenticator;
using MelbeTor;
using MelbeTor.Crypto;
using QuariVo;
using Xunit;

namespace Security.Tests;

/// <summary>
/// The program's own jobs through its forms, against the stand-in
/// </summary>
public class DesktopJobTests : IClassFixture<AuthServerFixture>
{
    private const string Secret = "3132333435363738393031323334353637383930";
    private readonly AuthServerFixture _server;
    private readonly AuthServerRestApi _api;

    public DesktopJobTests(AuthServerFixture server)
    {
        _server = server;
        _api = new AuthServerRestApi(server.JsonEndPoint);
        TestSupport.UseNewAppData();
    }

    /// <summary>
    /// Adds a token to the stand-in and activates it through FormProvisionDevice, as Add does
    /// </summary>
    private void Activate(string friendlyName, string psn, Constants.OTPTypes otpType)
    {
        // Login and email come from psn, so each token gets its own user; for EVENT-1 the user is
        // EVENT-1-user, the name later ValidateOtp calls pass.
        _api.AddUser(psn + "-user", "pw", "Ann", "Lee", psn + "@example.org", "5550100", Constants.NotificationTransport.Email);
        Assert.True(_api.AddOathTokenEx(psn + "-user", psn, "", Secret, 1, (short)otpType, 30, 0,
            Constants.DeviceUsage.Otp, Constants.DevicePushAuthentication.None, Constants.NotificationTransport.Email), _api.ErrorMsg);

        using (FormProvisionDevice provision = new FormProvisionDevice())
        {
            TestSupport.Field<TextBox>(provision, "textBoxFriendlyName").Text = friendlyName;
            TestSupport.Field<TextBox>(provision, "textBoxDeviceCode").Text = psn;
            TestSupport.Field<ComboBox>(provision, "comboBoxProvisionServer").Text = _server.Url;
            // Clicking button1 runs provisioning against _server.Url; a DialogResult of OK shows
            // it finished.
            TestSupport.Call(provision, "button1_Click", null, EventArgs.Empty);

            Assert.Equal(DialogResult.OK, provision.DialogResult);
        }
    }

    private static FormMain ShowMain()
    {
        FormMain main = new FormMain();
        // Show raises the form's Load, after which the current device is selected and labelOTP is
        // filled.
        main.Show();
        return main;
    }

    private static string Otp(FormMain main)
    {
        return TestSupport.Field<Label>(main, "labelOTP").Text;
    }

    [Fact]
    public void ActivatedTimeTokenIsStoredProtectedAndFormMainShowsTheCodeTheServerAccepts()
    {
        Activate("Office", "TIME-1", Constants.OTPTypes.Time);

        Devices devices = new Devices(TestSupport.Schema);
        string key = devices.FindDevice("Office");
        Assert.NotNull(key);
        LocalStorage storage = new LocalStorage(key, TestSupport.Schema);
        string error = string.Empty;
        // The secret is stored protected: the stored text differs from Secret, but Util.Unprotect
        // with null gives it back.
        Assert.Equal("TRUE", storage.GetByKey(LocalStorage.Protected));
        Assert.NotEqual(Secret, storage.GetByKey(LocalStorage.DeviceSecretKey));
        Assert.Equal(Secret, Util.Unprotect(storage.GetByKey(LocalStorage.DeviceSecretKey), null, ref error));
        Assert.Equal(_server.Url, storage.GetByKey(LocalStorage.DeviceAuthServerUrl));

        using (FormMain main = ShowMain())
        {
            Assert.Equal("Office", TestSupport.Field<ToolStripComboBox>(main, "toolStripCurrentDevice").SelectedItem);
            // Calling the timer handler directly computes the current time code without waiting
            // for a tick.
            TestSupport.Call(main, "timer1_Tick", null, EventArgs.Empty);

            Assert.Matches("^[0-9]{6}$", Otp(main));
            Assert.True(_api.ValidateOtp("TIME-1-user", Otp(main), "TIME-1"), _api.ErrorMsg);
        }
    }

    [Fact]
    public void EventTokenCodeMovesOnWithItsStoredCounter()
    {
        Activate("Bank", "EVENT-1", Constants.OTPTypes.Event);

        using (FormMain main = ShowMain())
        {
            LocalStorage storage = new LocalStorage(new Devices(TestSupport.Schema).FindDevice("Bank"), TestSupport.Schema);
            string first = Otp(main);
            // Right after Show the first event code is displayed and the stored counter reads 1.
            Assert.Equal("1", storage.GetByKey(LocalStorage.DeviceCounter));

            TestSupport.Call(main, "toolStripButtonNewEventOTP_Click", null, EventArgs.Empty);

            Assert.NotEqual(first, Otp(main));
            // The button moves the stored counter to 2 and shows the next code.
            Assert.Equal("2", storage.GetByKey(LocalStorage.DeviceCounter));
            Assert.True(_api.ValidateOtp("EVENT-1-user", first, "EVENT-1"), _api.ErrorMsg);
            Assert.True(_api.ValidateOtp("EVENT-1-user", Otp(main), "EVENT-1"), _api.ErrorMsg);
            // The server accepts the first code, then the later one, after which the first is
            // refused.
            Assert.False(_api.ValidateOtp("EVENT-1-user", first, "EVENT-1"));
        }

        // An OathHardwareType value cast to OTPTypes makes a SHA-256 event token; at stored
        // counter 1 the label must match an HmacSHA256 Hotp for counter 1.
        Activate("Bank256", "EVENT-256", (Constants.OTPTypes)OathHardwareType.HMAC_EVENT_VALUE_SHA256);
        using (FormMain main = ShowMain())
        {
            TestSupport.Field<ToolStripComboBox>(main, "toolStripCurrentDevice").SelectedItem = "Bank256";

            Assert.Equal(new OathAuthenticationApi().Hotp(Util.HexToByte(Secret), 1, false, 6, "HmacSHA256"), Otp(main));
        }
    }

    [Fact]
    public void Sha256PinTimeTokenAsksForItsPinWhenChosen()
    {
        Activate("Home", "PIN-256", (Constants.OTPTypes)OathHardwareType.HMAC_PIN_TIME_VALUE_SHA256);
        Timer answer = new Timer { Interval = 100 };
        // A WinForms timer ticks on the UI thread; each tick looks for an open FormEnterPin, types
        // 2468 and clicks OK, which FormMain must then hold in _mPin.
        answer.Tick += (sender, e) =>
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form is FormEnterPin enterPin)
                {
                    TestSupport.Field<TextBox>(enterPin, "textBoxPIN").Text = "2468";
                    TestSupport.Call(enterPin, "buttonOK_Click", null, EventArgs.Empty);
                    return;
                }
            }
        };
        answer.Start();

        using (FormMain main = ShowMain())
        {
            // Disposed once FormMain is shown, so later PIN prompts get no automatic answer.
            answer.Dispose();
            Assert.Equal("2468", TestSupport.Field<string>(main, "_mPin"));
        }
    }

    [Fact]
    public void OcraTokensServerCodeIsConfirmedAndAWrongOneRefused()
    {
        Activate("Vault", "OCRA-1", Constants.OTPTypes.Ocra);
        Assert.True(_api.CreateServerChallenge("OCRA-1-user", "OCRA-1", out string serverCode), _api.ErrorMsg);

        using (FormMain main = ShowMain())
        {
            Assert.Equal(100, TestSupport.Field<ToolStripTextBox>(main, "toolStripTextBoxServerCode").Width);
            Assert.True(main.VerifyServerChallenge(serverCode));
            // One more than the server code, wrapped to six digits: 999999 becomes 0 and is
            // written "000000", so the wrong code keeps the right length.
            Assert.False(main.VerifyServerChallenge(((int.Parse(serverCode) + 1) % 1000000).ToString("D6")));
        }

        using (FormChallenge challenge = new FormChallenge())
        {
            // MOtpLength is set before Show, so the digit label and the box's MaxLength both
            // follow it.
            challenge.MOtpLength = 6;
            challenge.Show();

            Assert.Equal("(6 digits)", TestSupport.Field<Label>(challenge, "labelOTPDigits").Text);
            Assert.Equal(6, TestSupport.Field<TextBox>(challenge, "textBoxServerCode").MaxLength);
        }
    }

    [Fact]
    public void OcraPinCodeCarriesThePinAndTheServerAcceptsIt()
    {
        _api.AddUser("ocrapin", "pw", "Ann", "Lee", "op@example.org", "5550100", Constants.NotificationTransport.Email);
        Assert.True(_api.AddOathTokenEx("ocrapin", "OCRA-PIN-1", "2468", Secret, 1, (short)Constants.OTPTypes.OcraAndPin, 30, 0,
            Constants.DeviceUsage.Otp, Constants.DevicePushAuthentication.None, Constants.NotificationTransport.Email), _api.ErrorMsg);
        // Provisioning data fetched directly, to get the OCRA client and server secrets the server
        // holds for this token.
        ProvisionDevice provisioned = new SyleLioClient().GetDeviceProvisionData(_server.Url, "ocrapin", "pw", "OCRA-PIN-1").ProvisionDeviceData;

        using (FormMain main = new FormMain())
        {
            // FormMain is never shown or activated; the token's type, PIN and secrets are written
            // straight into its private fields.
            foreach (var value in new (string, object)[] { ("_mType", OathHardwareType.OCRA_MAKE_SCREEN_PIN), ("_mPin", "2468"), ("_mSecretKey", Secret),
                ("_mSecretClient", provisioned.SecretKeyOcraClient), ("_mSecretServer", provisioned.SecretKeyOcraServer) })
            {
                typeof(FormMain).GetField(value.Item1, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(main, value.Item2);
            }
            // Client challenge code for the current 30-second step, six digits.
            string code = (string)TestSupport.Call(main, "CalculateClientChallenge", new OathAuthenticationApi(), Util.GetCurrentTimeCounter(0, 30), 6);

            Assert.True(_api.ValidateOtpPinMode("ocrapin", code, "2468", "OCRA-PIN-1"), _api.ErrorMsg);
            // The same code with another PIN is refused.
            Assert.False(_api.ValidateOtpPinMode("ocrapin", code, "1357", "OCRA-PIN-1"));
        }
    }
}
