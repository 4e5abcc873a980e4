/*
 * Activates a token. The user enters a friendly name and a token id and picks a server; the form
 * then asks the provisioning client for that token's data and writes the settings and protected
 * secrets into a new device's local storage. Two stores are used. Devices holds the list of
 * devices and the last-used server URL. LocalStorage, opened with the key returned by AddDevice,
 * holds that one device's values. On success the form sets MFriendlyName and closes with
 * DialogResult.OK. On any failure a message box is shown and the dialog stays open.
 */
using System;
using System.Windows.Forms;

namespace DesktopAuthenticator
{
    public partial class FormProvisionDevice : Form
    {
        /// <summary>
        /// Empty until an activation succeeds; the caller can read it after the dialog returns OK.
        /// </summary>
        public string MFriendlyName=string.Empty;
        public FormProvisionDevice()
        {
            InitializeComponent();
        }

        private void label2_Click(object sender, EventArgs e)
        {

        }

        private void button1_Click(object sender, EventArgs e)
        {
            MelbeTor.SyleLioClient client = new MelbeTor.SyleLioClient();

            // Both fields are checked before any storage or network work. On an empty field the
            // message is shown, focus moves to that field and the handler returns.
            if (string.IsNullOrEmpty(this.textBoxFriendlyName.Text))
            {
     

                MessageBox.Show("A Friendly Name must be specified. Please enter a Friendly Nmame.", "Error Activating", MessageBoxButtons.OK, MessageBoxIcon.Hand);

                this.textBoxFriendlyName.Focus();
                return;

            }

            if (string.IsNullOrEmpty(this.textBoxDeviceCode.Text))
            {
                

                MessageBox.Show("A Token Id must be specified. Please enter a Token Id.", "Error Activating", MessageBoxButtons.OK, MessageBoxIcon.Hand);

                this.textBoxDeviceCode.Focus();
                return;

            }

            Devices devices = new Devices("DesktopAuthenticator.ApplicationData.xsd");

            // A non-null FindDevice result means the name is taken, so nothing is written for it.
            if (devices.FindDevice(this.textBoxFriendlyName.Text) != null)
            {
                
                MessageBox.Show("This Friendly Name (" + this.textBoxFriendlyName.Text + ") is already being used. Choose another name.","Error Activating", MessageBoxButtons.OK, MessageBoxIcon.Hand);

                this.textBoxFriendlyName.Focus();
                return;

            }

            // save authServer
          
            devices.AddNew(Devices.DevicesProvisionLastUsername, "");
            devices.AddNew(Devices.DevicesProvisionLastPassword, "");
            // The server URL is saved before the server call, so it is remembered even when
            // activation fails; frmProvisionDevice_Load reads it back.
            devices.AddNew(Devices.DevicesProvisionLastUrl, this.comboBoxProvisionServer.Text);

            MelbeTor.SyleLioClientResponseGetDeviceProvisionData ret = client.GetDeviceProvisionData( this.comboBoxProvisionServer.Text, null, null, this.textBoxDeviceCode.Text);
            
            // An ErrorCode of zero is treated as success; any other value shows ret.ErrorMsg.
            if (ret.ErrorCode == 0)
            {
                string friendlyName= ret.ProvisionDeviceData.PrintedSerialNumber;

                // Name precedence is the text box, then TokenAlias, then PrintedSerialNumber. The
                // text box was already checked as non-empty above.
                if (!string.IsNullOrEmpty(this.textBoxFriendlyName.Text))
                    friendlyName = this.textBoxFriendlyName.Text;
                else
                    if (!string.IsNullOrEmpty(ret.ProvisionDeviceData.TokenAlias))
                    friendlyName = ret.ProvisionDeviceData.TokenAlias;

                //add device
                   string deviceKey = devices.AddDevice(friendlyName);
                // An empty key means the device entry could not be created, so no per-device
                // values are stored.
                if (string.IsNullOrEmpty(deviceKey))
                {

                  

                    MessageBox.Show("Error adding " + friendlyName,"Error Activating", MessageBoxButtons.OK, MessageBoxIcon.Hand);

                    return;

                }

                // The per-device store is keyed by the key that AddDevice returned, which ties
                // these values to the new device entry.
                LocalStorage localstorage = new LocalStorage(deviceKey, "DesktopAuthenticator.ApplicationData.xsd");

                string err = string.Empty;
                localstorage.AddNew(LocalStorage.DeviceFriendlyName, friendlyName);

                // save company and user
                localstorage.AddNew(LocalStorage.DeviceCompanyName, "");
                localstorage.AddNew(LocalStorage.DeviceUsername, "");
                localstorage.AddNew(LocalStorage.DevicePassword, "");

                localstorage.AddNew(LocalStorage.DeviceCounter, ret.ProvisionDeviceData.NextCounter.ToString());
                localstorage.AddNew(LocalStorage.DeviceUniqueIdentifier, this.textBoxDeviceCode.Text);
                localstorage.AddNew(LocalStorage.DeviceOtpLength, ret.ProvisionDeviceData.OtpLength.ToString());
                localstorage.AddNew(LocalStorage.DeviceOtpType, ret.ProvisionDeviceData.OtpType.ToString());
                // Each of the three secrets is passed through Protect before it is stored. A null
                // result means failure, with the reason in err. The device entry is then removed
                // from Devices and the handler returns.
                string secret = MelbeTor.Util.Protect(ret.ProvisionDeviceData.SecretKeyOcraClient,null,ref err);
                if (secret == null)
                {
                   

                    MessageBox.Show("Error Provisioning OCRAClient" + this.textBoxFriendlyName.Text + "Error=" + err, "Error Activating", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    devices.RemoveDevice(friendlyName);
                    return;
                }
                localstorage.AddNew(LocalStorage.DeviceSecretKeyOcraClient, secret);

              
                secret =MelbeTor.Util.Protect( ret.ProvisionDeviceData.SecretKeyOcraServer,null,ref err);
                if (secret == null)
                {
                  
                    MessageBox.Show("Error Provisioning OCRAServer"+this.textBoxFriendlyName.Text + "Error=" + err, "Error Activating", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    devices.RemoveDevice(friendlyName);
                    return;
                }

                localstorage.AddNew(LocalStorage.DeviceSecretKeyOcraServer, secret);

                secret =MelbeTor.Util.Protect(ret.ProvisionDeviceData.SecretKey, null, ref err);
                if (secret == null)
                {
                 
                    MessageBox.Show("Error Provisioning DeviceSeckey" +this.textBoxFriendlyName.Text + "Error=" + err, "Error Activating", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    devices.RemoveDevice(friendlyName);
                    return;
                }


                localstorage.AddNew(LocalStorage.DeviceSecretKey, secret);

                // Written only after all three secrets have been protected and stored.
                localstorage.AddNew(LocalStorage.Protected, "TRUE");

              
                localstorage.AddNew(LocalStorage.DeviceOtpWindowSize, ret.ProvisionDeviceData.OtpWindowSize.ToString());
                localstorage.AddNew(LocalStorage.DeviceStartingCounter, ret.ProvisionDeviceData.StartingCounter.ToString());
                localstorage.AddNew(LocalStorage.DevicePrintedSerialNumber, ret.ProvisionDeviceData.PrintedSerialNumber);
              
                // Uses local time in the current culture's default format.
                localstorage.AddNew(LocalStorage.DeviceProvisionDate, DateTime.Now.ToString());
                localstorage.AddNew(LocalStorage.DeviceAuthServerUrl, ret.ProvisionDeviceData.AuthServerUrl);
                localstorage.AddNew(LocalStorage.DeviceExpiration, ret.ProvisionDeviceData.Expiration);

                // Taken from the text box, which equals friendlyName here because the text box was
                // non-empty.
                MFriendlyName = this.textBoxFriendlyName.Text;

                // Setting DialogResult closes a form shown modally and returns OK to the caller.
                DialogResult=DialogResult.OK;
            }
            else
            {


                MessageBox.Show("Error activating this device. Error="+ret.ErrorMsg,"Error Activating", MessageBoxButtons.OK, MessageBoxIcon.Hand);

                
            }

        }

        private void textBox3_TextChanged(object sender, EventArgs e)
        {

        }

        private void groupBox1_Enter(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Fills the server box when the form opens.
        /// </summary>
        private void frmProvisionDevice_Load(object sender, EventArgs e)
        {
            Devices devices = new Devices("DesktopAuthenticator.ApplicationData.xsd");

            //see if we have the values from last time
            comboBoxProvisionServer.Text = devices.GetByKey(Devices.DevicesProvisionLastUrl);

            comboBoxProvisionServer.Items.Add("https://cloud.exampleauth.example/AuthServer/");
            comboBoxProvisionServer.Items.Add("https://sandbox.exampleauth.example/AuthServer/");

        }
    }
}
