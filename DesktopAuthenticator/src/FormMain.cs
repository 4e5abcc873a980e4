/*
 * Drives a one-time-password window. Picking a device in the toolbar combo loads its type, length,
 * secrets, starting counter and window size from local storage, and a one-second timer then calls
 * GenerateOtp to refresh the shown code. Event types advance and save a stored counter only when
 * asked. Time and challenge types derive a counter from server time fetched over HTTP, or from
 * local time when that fetch yields -1. _mCountdown links CalculateTimeCounter and the timer:
 * while it is positive, no fetch happens and the last code is reused. Minimizing hides the form
 * behind the tray icon.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Data;
using MelbeTor.Crypto;
using QuariVo;
using MelbeTor;

namespace DesktopAuthenticator
{
    public partial class FormMain : System.Windows.Forms.Form
    {
        /// <summary>
        /// Base URL of the auth server for the current device. GetServerTimeViaHttp appends the
        /// REST path directly, so the stored value must end with its own separator.
        /// </summary>
        private string    _mAuthServerUrl;      
        /// <summary>
        /// Color names read from the configuration by GetTextColors and passed to Color.FromName.
        /// The wait color is used while no counter is known yet or the window is about to roll
        /// over.
        /// </summary>
        private string _mCountdownColor = String.Empty;
        private string _mCountdownWaitColor = String.Empty;
        /// <summary>
        /// Seconds left in the current time window. CalculateTimeCounter fetches a new counter only
        /// when this is zero or below, or when a refresh is forced. Otherwise it lowers it by the
        /// refresh interval, and the timer shows it on labelCountdown.
        /// </summary>
        private long _mCountdown;
        private string _mLabelColor = String.Empty;
        /// <summary>
        /// Storage key of the selected device, defaulting to Device0, and its display name in the
        /// combo. The name is what LoadDevices matches and what delete removes.
        /// </summary>
        private string _mLastDeviceUsed = string.Empty;
        private string _mLastFriendlyName = string.Empty;
        /// <summary>
        /// Last code produced. GenerateOtp starts from it, so calls that yield no new counter
        /// return the previous code unchanged.
        /// </summary>
        private string _mLastOtp = "";
        /// <summary>
        /// Set after a device switch. GenerateOtp consumes it once to force an immediate fetch
        /// instead of waiting out the countdown left from the previous device.
        /// </summary>
        private bool   _mDeviceChanged = false;
        private int _mOtpLength = 6;
        /// <summary>
        /// PIN entered when a PIN type is selected. The PIN time variant of Hotp takes it directly;
        /// the OCRA PIN suite hashes it.
        /// </summary>
        private string _mPin = "";
 
        /// <summary>
        /// Unix time the device's windows count from; it is subtracted before dividing by
        /// _mWindowSize.
        /// </summary>
        private long   _mStartingCounter = 0;
        /// <summary>
        /// Device type read from storage on each selection; it picks the branch in GenerateOtp and
        /// the toolbar state.
        /// </summary>
        private int    _mType = 0;

        /// <summary>
        /// When true, Load shows the five debug time labels. It has to be set before the form loads
        /// to take effect.
        /// </summary>
        public bool MShowDebug;

        /// <summary>
        /// Length of one time window in seconds, read per device with 60 as the fallback.
        /// </summary>
        private int _mWindowSize = 60;


        /// <summary>
        /// Timer period in seconds. Load multiplies it by 1000 for the timer interval, and
        /// CalculateTimeCounter lowers the countdown by it on each call between fetches.
        /// </summary>
        private int    m_RefreshIntervalSeconds = 1;


        /// <summary>
        /// Hex key of the device, unprotected when stored protected. Null or empty makes
        /// GenerateOtp return the cached code without computing.
        /// </summary>
        private string _mSecretKey = String.Empty;
        /// <summary>
        /// Hex secrets for the client and server questions of the OCRA types; they are loaded only
        /// when an OCRA type is selected.
        /// </summary>
        private string _mSecretClient = String.Empty;
        private string _mSecretServer = String.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        public FormMain()
        {
            InitializeComponent();
        }

        private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Double-clicking the tray icon brings back a form that FormMain_Resize hid on
            // minimize.
            this.Show();
            this.WindowState = FormWindowState.Normal;
        }

        /// <summary>
        /// Read XML configuration file for optional color elments.
        /// If color element is missing then use default color element.
        /// </summary>
        private void GetTextColors()
        {
            Devices myConfiguration = new Devices("DesktopAuthenticator.ApplicationData.xsd");

            _mLabelColor = myConfiguration.GetByKey(Devices.LabelTextColor);
            _mCountdownColor = myConfiguration.GetByKey(Devices.CountdownTextColor);
            _mCountdownWaitColor = myConfiguration.GetByKey(Devices.CountdownWaitTextColor);

            // One label color is applied to the code and to the toolstrip and status labels.
            // CalculateTimeCounter later turns toolStripCompanyName red when offline and back to
            // this color when online.
            labelOTP.ForeColor = Color.FromName(this._mLabelColor);
            labelCountdown.ForeColor = Color.FromName(this._mCountdownColor);

            toolStripLabelServerCode.ForeColor = Color.FromName(this._mLabelColor);
            toolStripLabelSite.ForeColor = Color.FromName(this._mLabelColor);
            toolStripCompanyName.ForeColor = Color.FromName(this._mLabelColor);
            toolStripStatusLabel2.ForeColor = Color.FromName(this._mLabelColor);
        }

        private void FormMain_Resize(object sender, EventArgs e)
        {
            if ((this.WindowState == FormWindowState.Minimized))
            {  
                // Minimizing hides the form entirely, so the tray icon and its Restore item are
                // the way back.
                Hide();
            }
        }

        private void toolStripClose_Click(object sender, EventArgs e)
        {
                // Close raises FormClosing, which asks for confirmation and may cancel.
                Close();
        }

        private void toolStripRestore_Click(object sender, EventArgs e)
        {
            this.Show();
            this.WindowState = FormWindowState.Normal;
        }

        private void GetLastDeviceUsed()
        {
            Devices myConfiguration = new Devices("DesktopAuthenticator.ApplicationData.xsd");

            _mLastDeviceUsed = myConfiguration.GetByKey(Devices.DevicesLastDeviceUsed);

            // A missing or empty last-device key falls back to Device0. The friendly name stored
            // under that key becomes the entry LoadDevices selects.
            if ((_mLastDeviceUsed == null) || (_mLastDeviceUsed.Length == 0))
            {
                _mLastDeviceUsed = "Device0";
            }

            _mLastFriendlyName = myConfiguration.GetByKey(_mLastDeviceUsed);

            if ((_mLastFriendlyName == null) || (_mLastFriendlyName.Length == 0))
            {
                // Null is turned into empty here so LoadDevices can call Equals on it.
                _mLastFriendlyName = "";
            }
        }

        private string GetMinimized()
        {
            Devices myConfiguration = new Devices("DesktopAuthenticator.ApplicationData.xsd");

            string minimized = myConfiguration.GetByKey(Devices.DevicesStartMinimized);

            // A missing setting means not minimized. Load compares the result with "true" exactly,
            // so other casings also count as not minimized.
            if ((minimized == null) || (minimized == string.Empty))
            {
                minimized = "false";
            }
            return minimized;
        }

        private void SetStatus(string status)
        {
            toolStripStatusLabel2.Text = status;
        }

        private void FormMain_Load(object sender, EventArgs e)
        {
             // Order matters here. The last-used name must be known before LoadDevices selects it.
             // That selection raises SelectedIndexChanged, which loads the device's type, secrets
             // and window settings into the fields.
             GetLastDeviceUsed();
             LoadDevices();
             GetTextColors();
             StartPosition = FormStartPosition.CenterScreen;

             if (GetMinimized().Equals("true"))
             {
                 FormBorderStyle = FormBorderStyle.FixedToolWindow;
                 this.WindowState = FormWindowState.Minimized;
             }
             else
             {
                 FormBorderStyle = FormBorderStyle.FixedSingle;
             }

            SetStatus(SetBuildDate());
  
             // _mLastDeviceUsed has already been updated by the selection above, so the type is
             // read again for the device now selected.
             LocalStorage storage = new LocalStorage(_mLastDeviceUsed,
                                                                        "DesktopAuthenticator.ApplicationData.xsd");

  
              _mType = Convert.ToInt32(storage.GetByKey(LocalStorage.DeviceOtpType));

  


             // Time and challenge types have no code until the first tick fetches a counter, so
             // they show Wait and dashes. Event types already received a code during selection.
             if ((_mType != OathHardwareType.HMAC_EVENT_VALUE)
                && (_mType != OathHardwareType.HMAC_EVENT_VALUE_SHA256))
             {
                 labelCountdown.Text = "Wait";
                 labelCountdown.ForeColor = Color.FromName(_mCountdownWaitColor);
                 labelOTP.Text = "----------";
             }
            labelTimeCounter.Visible= this.MShowDebug;
            labelUnixTime.Visible= this.MShowDebug;
            labelReverseCountDown.Visible= this.MShowDebug;
            labelRealCountdown.Visible= this.MShowDebug;
            lblUnixLocalTime.Visible = this.MShowDebug;
            // With an interval of 1 second this gives a 1000 ms tick.
            timer1.Interval = this.m_RefreshIntervalSeconds * 1000;
            timer1.Start();
        }

        private void LoadDevices()
        {
            Devices myConfiguration = new Devices("DesktopAuthenticator.ApplicationData.xsd");

            ArrayList list = myConfiguration.GetDeviceList();


            toolStripCurrentDevice.Items.Clear();

            foreach (object line in list)
            {
                toolStripCurrentDevice.Items.Add(line);
            }

            // Selects the entry matching the last friendly name. When that name is empty, every
            // pass matches, so the last entry in the combo's sorted order ends up selected. Each
            // change of index raises SelectedIndexChanged.
            for (int i = 0; i < toolStripCurrentDevice.Items.Count; i++)
            { 
                if (
                    (_mLastFriendlyName.Equals(toolStripCurrentDevice.Items[i].ToString()))
                    ||
                    ((_mLastFriendlyName == null) || (_mLastFriendlyName.Length == 0))
                    )
                {
                    toolStripCurrentDevice.SelectedIndex = i;
                }
            }

        }


        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            DialogResult result;

            // Every close path, including the tray Close item, goes through this prompt; answering
            // No keeps the form open.
            result = MessageBox.Show("Are you sure you want to exit?", "Confirm exit",
                 MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result == DialogResult.No)
                e.Cancel = true;

        }

        private void buttonRefresh_Click(object sender, System.EventArgs e)
        {
            labelOTP.Text = GenerateOtp();
        }

        /**
              * Generate the one-time password for the current device.
              */
        private string GenerateOtp()
        {
            // Starts from the cached code. If no key is loaded, or the counter step gives -1, this
            // value is returned as it is.
            string otp = _mLastOtp;
            if ((_mSecretKey == null) || (_mSecretKey.Length == 0))
            {
                return otp;
            }
 
 


            // Undoes the wait color that Load or the timer may have set.
            labelCountdown.ForeColor = Color.FromName(_mCountdownColor);

            long timeCounter ;

            OathAuthenticationApi oOathApi = new OathAuthenticationApi();
            byte[] secretKey = Util.HexToByte(_mSecretKey);

            // The flag is read and cleared in one place, so only the first call after a device
            // switch forces a fetch.
            bool bDeviceChanged = _mDeviceChanged;
            _mDeviceChanged = false;
            switch (_mType)
            {

                case OathHardwareType.HMAC_EVENT_VALUE:
                case OathHardwareType.HMAC_EVENT_VALUE_SHA256:
                    // Event types read the stored counter, add one, compute the code for the new
                    // value and write the counter back, so each call uses up one value. For
                    // example, a stored 41 yields the code for 42 and stores 42.
                    LocalStorage storage = new LocalStorage(_mLastDeviceUsed,
                                    "DesktopAuthenticator.ApplicationData.xsd");
                    timeCounter = Convert.ToInt64(storage.GetByKey(LocalStorage.DeviceCounter));
                    timeCounter++;
                    otp = oOathApi.Hotp(secretKey, timeCounter, false, _mOtpLength,
                        (_mType == OathHardwareType.HMAC_EVENT_VALUE_SHA256) ? "HmacSHA256" : "HmacSHA1");
                    _mLastOtp = otp;
                    storage.UpdateByKey(LocalStorage.DeviceCounter, timeCounter.ToString());
                    break;

                // A counter of -1 means the countdown is still running, so the cached code stays.
                // A result of -2 is shown as No Svc.
                case OathHardwareType.HMAC_TIME_VALUE:
                case OathHardwareType.HMAC_TIME_VALUE_SHA256:
                    timeCounter = CalculateTimeCounter(bDeviceChanged);
                    if (timeCounter >= 0)
                    {
                        otp = oOathApi.Hotp(secretKey, timeCounter, false, _mOtpLength,
                            (_mType == OathHardwareType.HMAC_TIME_VALUE_SHA256) ? "HmacSHA256" : "HmacSHA1");
                        _mLastOtp = otp;
                    }
                    else if (timeCounter == (-2))
                    {
                        otp = "No Svc";
                        _mLastOtp = otp;
                    }
                    break;


                // PIN time types use the Hotp overload that takes the PIN and no algorithm name.
                case OathHardwareType.HMAC_PIN_TIME_VALUE:
                case OathHardwareType.HMAC_PIN_TIME_VALUE_SHA256:
                    {
                        timeCounter = CalculateTimeCounter(bDeviceChanged);
                        if (timeCounter >= 0)
                        {
                            otp = oOathApi.Hotp(secretKey, timeCounter,
                                _mPin, false, _mOtpLength);
                            _mLastOtp = otp;
                        }
                        else if (timeCounter == (-2))
                        {
                            otp = "No Svc";
                            _mLastOtp = otp;
                        }
                    }
                    break;

                // For OCRA types, the shown code is the response CalculateClientChallenge builds
                // from the counter.
                case OathHardwareType.OCRA_MAKE_SCREEN:
                case OathHardwareType.OCRA_MAKE_SCREEN_PIN:
                    timeCounter = CalculateTimeCounter(bDeviceChanged);
                    if (timeCounter >= 0)
                    {
                        otp = CalculateClientChallenge(oOathApi, timeCounter,
                            _mOtpLength);
                        _mLastOtp = otp;
                    }
                    else if (timeCounter == (-2))
                    {
                        otp = "No Svc";
                        _mLastOtp = otp;
                    }
                    break;
            }
            return otp;
        }

        protected string SetBuildDate()
        {
            // The status bar shows the assembly version plus the date derived from it by
            // GetBuildDate.
            Version ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

            return "Build: " + ver + " [" + GetBuildDate(ver.ToString()) + "]";
        }

        public string GetBuildDate(string build)
        {
            string strBuildDate = String.Empty;
            try
            {
                // The third version part is read as a day count and added to the base date below,
                // then formatted MM-dd-yy. A version without exactly four parts gives an empty
                // string, and a non-numeric part is caught and also gives an empty string.
                string[] s = build.Split('.');

                if (s.Length == 4)
                {

                    DateTime dt = new DateTime(2000, 1, 1, 0, 0, 0);
                    dt = dt.AddDays(Convert.ToDouble(s[2]));

                    strBuildDate = dt.ToString("MM-dd-yy");
                }
    
            }
            catch (Exception)
            {
               
            }
            return strBuildDate;
        }



        /// <summary>
        ///  OATH Challenge Response (OCRA) code for the client
        /// </summary>
        private string CalculateClientChallenge(OathAuthenticationApi oOathApi, long counter, int otpLength)
        {
            // Both question secrets are decoded from hex to bytes, while GenerateOcra receives the
            // main key as its hex string.
            byte[] secretClient = Util.HexToByte(_mSecretClient);

            byte[] secretServer = Util.HexToByte(_mSecretServer);


            // With an OTP length of 6 the suite is OCRA-1:HOTP-SHA1-6:QN10.
            string ocraSuite = "OCRA-1:HOTP-SHA1" +
                "-" + otpLength.ToString() + ":QN10";

            // Each side contributes a 10-digit HOTP of the same counter. The question is the
            // server half followed by the client half; VerifyServerChallenge joins them in the
            // opposite order.
            string QClient = oOathApi.Hotp(secretClient, counter, false, 10, "HmacSHA1");
            string QServer = oOathApi.Hotp(secretServer, counter, false, 10, "HmacSHA1");
            string QuestionHex = QServer + QClient;
            // Counter, timestamp and session inputs are left empty, so only the question and, for
            // the PIN type, the PIN hash feed GenerateOcra.
            string timestampHex = string.Empty;
            string counterHex = string.Empty;
            string pinHashHex = string.Empty;
            string sessionHex = string.Empty;

            // Only the PIN OCRA type with a non-empty PIN is hashed, using SHA-1 over its ASCII
            // bytes. A non-empty hash also appends -PSHA1 to the suite.
            if ((_mType == OathHardwareType.OCRA_MAKE_SCREEN_PIN)
                && (_mPin != null)
                && (_mPin.Length > 0))
            {
                using SHA1Managed sha1 = new SHA1Managed();

                pinHashHex = Util.ByteToHex(sha1.ComputeHash(Encoding.ASCII.GetBytes(_mPin)));
            }

            return oOathApi.GenerateOcra((pinHashHex.Length > 0) ? ocraSuite + "-PSHA1" : ocraSuite, _mSecretKey,
                counterHex, QuestionHex, pinHashHex, sessionHex, timestampHex);
        }

        /// <summary>
        /// This function will calculate the OCRA code expected from the server
        /// for the current time counter and compare it with the server code
        /// </summary>
        /// <param name="serverCode"> server response</param>
        /// <returns>boolean true is server is autenticated</returns>
        public bool VerifyServerChallenge(string serverCode)
        {
            OathAuthenticationApi oOathApi = new OathAuthenticationApi();
            byte[] secretClient =Util.HexToByte(_mSecretClient);
            byte[] secretServer = Util.HexToByte(_mSecretServer);


            // Passing true forces a fresh fetch and recomputes _mCountdown without rounding, so
            // validating also resyncs the countdown the timer shows.
            long counter = CalculateTimeCounter(true);

            string ocraSuite = "OCRA-1:HOTP-SHA1" +
                 "-" + _mOtpLength.ToString() +
               ":QN10";

            string QClient = oOathApi.Hotp(secretClient, counter, false, 10, "HmacSHA1");
            string QServer = oOathApi.Hotp(secretServer, counter, false, 10, "HmacSHA1");
            // The client half comes first here, so for the same counter the expected value differs
            // from the client's own challenge code.
            string QuestionHex = QClient + QServer;
            string timestampHex = string.Empty;
            string counterHex = string.Empty;
            string pinHashHex = string.Empty;
            string sessionHex = string.Empty;

            // No PIN hash or -PSHA1 suffix is used here, even for the PIN type.
            string ocraValue = oOathApi.GenerateOcra(ocraSuite, _mSecretKey,
                counterHex, QuestionHex, pinHashHex, sessionHex, timestampHex);


            // Plain string comparison; the toolbar caller has already checked the length.
            if (serverCode != ocraValue)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Get server sync time counter.
        /// Get server Time via HTTP if device is online, otherwise
        /// use the local time and continue in offline mode
        /// </summary>
        private long CalculateTimeCounter(bool bIgnoreCountdown)
        {
            long timeCounter;
            // Either an expired countdown or a forced refresh triggers a fetch. The single |
            // evaluates both operands, which has no effect here.
            if ((_mCountdown <= 0) | (bIgnoreCountdown))
            {
                timeCounter = GetServerTimeViaHttp();

                if (timeCounter == (-1))// in offline mode
                {
                    // Offline, the local clock is used. For example, with window 60, start 0 and
                    // local time 1000, the countdown is 60 - 1000 % 60 = 20 and
                    // Util.GetCurrentTimeCounter supplies the counter.
                    _mCountdown = _mWindowSize - (Util.GetCurrentUnixTime() - _mStartingCounter)
                                           % _mWindowSize;

                    timeCounter = Util.GetCurrentTimeCounter(_mStartingCounter, _mWindowSize);
                    toolStripCompanyName.ForeColor = Color.Red;

                }
                else
                {
                    // The same arithmetic runs on server time. For server time 1000, start 0 and
                    // window 60, 20 seconds remain and the counter is 1000 / 60 = 16.
                    _mCountdown = _mWindowSize - (timeCounter - _mStartingCounter)
                                           % _mWindowSize;
                    timeCounter = (timeCounter - _mStartingCounter) / _mWindowSize;
                    toolStripCompanyName.ForeColor = Color.FromName(this._mLabelColor);
                }

 

                if (!bIgnoreCountdown)
                {
                    // Rounds down to a multiple of the refresh interval so repeated subtraction
                    // reaches zero exactly. With 1 second nothing changes; with 5, a countdown of
                    // 23 becomes 20.
                    _mCountdown = _mCountdown - (_mCountdown % m_RefreshIntervalSeconds); // round to nearest so that the 30 is always hit.
                }
            }
            else
            {
                // Between fetches only the countdown moves, one interval per call, and -1 tells
                // GenerateOtp to keep the cached code.
                _mCountdown = _mCountdown - (m_RefreshIntervalSeconds);


                timeCounter = -1;
            }
            return timeCounter;
        }

        /// <summary>
        /// get Server Time counter
        /// counter = server current unix time - user starting time
        /// if server currenttime < user starting time - close to 0 (idealy only during provisioning)
        /// negative numebr (should not happen)
        /// </summary>
        public long GetServerTimeViaHttp()
        {

            long timeCounter = -1;
            AuthServerRestApi oAuthServerRestApi = new AuthServerRestApi(_mAuthServerUrl + "REST/OathServer.aspx", true);

            // The value GetSystemTime passes out is returned even on error. ErrorCode alone
            // decides the status text.
            oAuthServerRestApi.GetSystemTime(out timeCounter);
            if (oAuthServerRestApi.ErrorCode == 0)
            {
                toolStripStatusLabel1.Text = "Connected to Server";
            }
            else
            {
                toolStripStatusLabel1.Text = oAuthServerRestApi.ErrorMsg;
            }

            return timeCounter;
        }

        /// <summary>
        /// Show Settings Dialog.
        /// Change Color and Text if dialog returns success.
        /// Otherwise, leave the form as is without changing Form
        /// </summary>
        private void linkSetUp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Unlike the Edit button, OK here also copies the device key and name chosen in
            // settings back into the fields. Neither path reloads the device's secrets.
            FormSettings setting = new FormSettings();
            setting.ShowDialog(this);
            if (setting.DialogResult == DialogResult.OK)
            {
                _mLastDeviceUsed = setting.MLastDeviceUsed;
                _mLastFriendlyName= setting.MLastFriendlyName;
                GetTextColors();
             }
            setting.Dispose();

        }

        private void linkCopy_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Copies whatever the label shows, including the dashes or No Svc placeholders.
            Clipboard.SetText(labelOTP.Text);
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Event types change only on explicit request, so the timer leaves them alone.
            if ((_mType == OathHardwareType.HMAC_EVENT_VALUE)
           || (_mType == OathHardwareType.HMAC_EVENT_VALUE_SHA256))
            { 
                return;
            }

            labelOTP.Text = GenerateOtp();


            // At one interval or less the code is about to change, so Wait replaces the number.
            // For example, a countdown of 1 shows Wait and a countdown of 2 shows 2.
            if (_mCountdown <= m_RefreshIntervalSeconds)
             {
                 labelCountdown.Text = "Wait";
                 labelCountdown.ForeColor = Color.FromName(_mCountdownWaitColor);
             }
             else
             {
                 labelCountdown.Text = _mCountdown.ToString();
                 labelCountdown.ForeColor = Color.FromName(_mCountdownColor);
             }
        }

        private void contextMenuTray_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }

        private void linkLabelValidateServerCode_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            LocalStorage storage = new LocalStorage(_mLastDeviceUsed,
                              "DesktopAuthenticator.ApplicationData.xsd");

            FormChallenge challenge = new FormChallenge();

            // The dialog gets the OTP length read from storage and this form as MFormMain.
            challenge.MOtpLength = Convert.ToInt16(storage.GetByKey(LocalStorage.DeviceOtpLength));
            challenge.MFormMain = this; 
            challenge.ShowDialog(this);
        }

        private void toolStripButtonAddDevice_Click(object sender, EventArgs e)
        {
            FormProvisionDevice provision = new FormProvisionDevice();

            provision.ShowDialog();
            if (provision.DialogResult == DialogResult.OK)
            {
                // On OK, the new device's name becomes the one LoadDevices matches, and selecting
                // it loads the device through SelectedIndexChanged.
                _mLastFriendlyName = provision.MFriendlyName;
                LoadDevices();
            }
            provision.Dispose();

        }

        private void toolStripButtonEdit_Click(object sender, EventArgs e)
        {
            FormSettings setting = new FormSettings();
            setting.ShowDialog(this);
            if (setting.DialogResult == DialogResult.OK)
            {

                // Only the colors are reapplied; the current device fields stay as they were.
                GetTextColors();
                             
            }
            setting.Dispose();

        }

        private void toolStripButtonDelete_Click(object sender, EventArgs e)
        {
            DialogResult result;

            result = MessageBox.Show("Are you sure you want to delete this item?", "Confirm Delete",
                 MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result == DialogResult.No)
            {
                return;
            }



            Devices myConfiguration = new Devices("DesktopAuthenticator.ApplicationData.xsd");

            // The device is removed from the configuration and from the combo by the current
            // friendly name. Selecting index 0 afterwards raises SelectedIndexChanged for the
            // first remaining device in sorted order.
            myConfiguration.RemoveDevice(_mLastFriendlyName);

            for (int i = 0; i < toolStripCurrentDevice.Items.Count; i++)
            {
                if (
                    (_mLastFriendlyName.Equals(toolStripCurrentDevice.Items[i].ToString()))
                    )
                {
                    toolStripCurrentDevice.Items.RemoveAt(i);
                }
            }
            if (toolStripCurrentDevice.Items.Count > 0)
            {
                toolStripCurrentDevice.SelectedIndex = 0;
            }

        }

        private void toolStripButtonNewEventOTP_Click(object sender, EventArgs e)
        {
            // For event types each click uses up one stored counter value.
            labelOTP.Text = GenerateOtp();
        }

        private void toolStripButtonCopyOTP_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(labelOTP.Text);
        }

        private void toolStripButtonValidateServerCode_Click(object sender, EventArgs e)
        {
            // The entered code must have exactly the device's OTP length before it is compared.
            if (toolStripTextBoxServerCode.Text.Length != _mOtpLength)
            {
                MessageBox.Show("The Server Code you entered is not " + _mOtpLength.ToString() + " digits");
                return;
            }

            if (VerifyServerChallenge(toolStripTextBoxServerCode.Text))
            {
                MessageBox.Show("Server has been confirmed.",
                       "Server Authentication", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                MessageBox.Show("Server has been NOT confirmed. Try again.",
              "Server Authentication", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }


        }

        private void toolStripCurrentDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            Devices myConfiguration = new Devices("DesktopAuthenticator.ApplicationData.xsd");

            // The selected display name is mapped to its storage key, which is saved as the last
            // device so the next start reopens it.
            _mLastFriendlyName = (string)toolStripCurrentDevice.SelectedItem;

            _mLastDeviceUsed = myConfiguration.FindDevice(_mLastFriendlyName);

            myConfiguration.UpdateByKey(Devices.DevicesLastDeviceUsed, _mLastDeviceUsed);

              LocalStorage storage = new LocalStorage(_mLastDeviceUsed,
                              "DesktopAuthenticator.ApplicationData.xsd");

            _mType = Convert.ToInt32(storage.GetByKey(LocalStorage.DeviceOtpType));

            _mOtpLength = Convert.ToInt16(storage.GetByKey(LocalStorage.DeviceOtpLength));

            _mSecretKey = storage.GetByKey(LocalStorage.DeviceSecretKey);

            if ((_mSecretKey != null) && (_mSecretKey.Length > 0))
            {

                string protect = storage.GetByKey(LocalStorage.Protected);

                // The protected flag is compared case-insensitively. If unprotecting fails, the
                // key stays null and the cached code is cleared, so GenerateOtp then returns an
                // empty string.
                if ((protect != null) && (protect.ToUpper().Equals("TRUE")))
                {
                    string exception = string.Empty;
                    _mSecretKey = Util.Unprotect(_mSecretKey, null, ref exception);
                    if (_mSecretKey == null)
                    {
                        _mLastOtp = string.Empty;
                        MessageBox.Show("Error reading the secret key of " + _mLastFriendlyName + ". Error=" + exception, "Error Reading Token", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
            }
            _mAuthServerUrl = storage.GetByKey(LocalStorage.DeviceAuthServerUrl);

            // These three types ask for a PIN each time they are selected; the non-PIN OCRA type
            // does not.
            if ((_mType == OathHardwareType.OCRA_MAKE_SCREEN_PIN)
                    || (_mType == OathHardwareType.HMAC_PIN_TIME_VALUE)
                    || (_mType == OathHardwareType.HMAC_PIN_TIME_VALUE_SHA256))
            {
                FormEnterPin enter = new FormEnterPin();
                enter.FriendlyName = _mLastFriendlyName;
                enter.StartPosition = FormStartPosition.CenterScreen;
                enter.ShowDialog();
                _mPin = enter.Pin;
                enter.Dispose();
            }

            // Missing or malformed values fall back to 0 and 60 instead of failing the selection.
            try
            {
                _mStartingCounter = Convert.ToInt64(storage.GetByKey(LocalStorage.DeviceStartingCounter));
            }
            catch (Exception)
            {
                _mStartingCounter = 0;
            }

            try
            {
                _mWindowSize = Convert.ToInt32(storage.GetByKey(LocalStorage.DeviceOtpWindowSize));
            }
            catch (Exception)
            {
                _mWindowSize = 60;
            }


            switch (_mType)
            {
                case OathHardwareType.HMAC_EVENT_VALUE:
                case OathHardwareType.HMAC_EVENT_VALUE_SHA256:
                    // Event types hide the countdown and get a code at once, so each selection
                    // uses up one counter value.
                    toolStripButtonValidateServerCode.Enabled = false;
                    toolStripTextBoxServerCode.Enabled = false;
                    toolStripButtonNewEventOTP.Enabled = true; 
                    labelCountdown.Visible = false;
                    labelCountdown.ForeColor = Color.FromName(_mCountdownColor);
                    labelOTP.Text = GenerateOtp();
                    break;

                case OathHardwareType.HMAC_TIME_VALUE:
                case OathHardwareType.HMAC_TIME_VALUE_SHA256:
                    toolStripButtonValidateServerCode.Enabled = false;
                    toolStripTextBoxServerCode.Enabled = false;
                    toolStripButtonNewEventOTP.Enabled = false; 
                    labelCountdown.Visible = true;

                    break;

                case OathHardwareType.HMAC_PIN_TIME_VALUE:
                case OathHardwareType.HMAC_PIN_TIME_VALUE_SHA256:
                    toolStripButtonValidateServerCode.Enabled = false;
                    toolStripTextBoxServerCode.Enabled = false;
                    toolStripButtonNewEventOTP.Enabled = false; 
                    labelCountdown.Visible = true;

                    break;

                case OathHardwareType.OCRA_MAKE_SCREEN:
                    // OCRA types load both question secrets and enable server code entry, limited
                    // to the OTP length.
                    _mSecretClient = GetSecret(storage, LocalStorage.DeviceSecretKeyOcraClient);
                    _mSecretServer = GetSecret(storage, LocalStorage.DeviceSecretKeyOcraServer);

                    toolStripButtonValidateServerCode.Enabled = true;
                    toolStripTextBoxServerCode.Enabled = true;
                    toolStripTextBoxServerCode.MaxLength = _mOtpLength;
                    toolStripButtonNewEventOTP.Enabled = false; 
                    labelCountdown.Visible = true;
                    break;

                case OathHardwareType.OCRA_MAKE_SCREEN_PIN:
                    _mSecretClient = GetSecret(storage, LocalStorage.DeviceSecretKeyOcraClient);
                    _mSecretServer = GetSecret(storage, LocalStorage.DeviceSecretKeyOcraServer);

                    toolStripButtonValidateServerCode.Enabled = true;
                    toolStripTextBoxServerCode.Enabled = true;
                    toolStripTextBoxServerCode.MaxLength = _mOtpLength;
                    toolStripButtonNewEventOTP.Enabled = false; 
                    labelCountdown.Visible = true;
                    break;

            }

            // Set last, so the next GenerateOtp forces a fetch for the device just loaded.
            _mDeviceChanged = true;
        }



        /// <summary>
        /// Read a secret of the device, unprotected when the device's secrets are stored protected
        /// </summary>
        private string GetSecret(LocalStorage storage, string key)
        {
            // Uses the same protected flag as the main key. On failure the message names the key
            // and null is returned.
            string secret = storage.GetByKey(key);
            string protect = storage.GetByKey(LocalStorage.Protected);

            if ((protect != null) && (protect.ToUpper().Equals("TRUE")))
            {
                string exception = string.Empty;
                secret = Util.Unprotect(secret, null, ref exception);
                if (secret == null)
                {
                    MessageBox.Show("Error reading " + key + " of " + _mLastFriendlyName + ". Error=" + exception, "Error Reading Token", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            return secret;
        }

        private void labelCountdown_Click(object sender, EventArgs e)
        {

        }

        private void statusStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {

        }
    }
}
