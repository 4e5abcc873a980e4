/*
 * Shows the program-wide text colors and the start-minimized flag from Devices when the dialog
 * loads, and writes them back when OK is clicked. On load it also reads the last used device key
 * and its friendly name into the two public fields. Each handler creates its own Devices, so every
 * read and write goes to the settings file again.
 */
using System;
using System.Windows.Forms;

namespace DesktopAuthenticator
{
    /// <summary>
    /// Settings dialog: the text colors and whether the program starts minimized
    /// </summary>
    public partial class FormSettings : Form
    {
        /// <summary>
        /// Stay empty when no last device is stored.
        /// </summary>
        public string MLastDeviceUsed = string.Empty;
        public string MLastFriendlyName = string.Empty;

        public FormSettings()
        {
            InitializeComponent();
        }

        private void frmSettings_Load(object sender, EventArgs e)
        {
            Devices devices = new Devices("DesktopAuthenticator.ApplicationData.xsd");

            // The three combo boxes get the same list of colors, and it must be filled before
            // SelectedItem is set below, because only items already in the list can be selected.
            foreach (object color in MelbeTor.Util.GetDisplayableTextColors())
            {
                comboBoxLabelColor.Items.Add(color);
                comboBoxCountdownColor.Items.Add(color);
                comboBoxCountdownWaitColor.Items.Add(color);
            }

            // A stored color, or the Black or Red default that Devices.GetByKey gives when the key
            // is missing, is matched against the listed items.
            comboBoxLabelColor.SelectedItem = devices.GetByKey(Devices.LabelTextColor);
            comboBoxCountdownColor.SelectedItem = devices.GetByKey(Devices.CountdownTextColor);
            comboBoxCountdownWaitColor.SelectedItem = devices.GetByKey(Devices.CountdownWaitTextColor);
            // Only the exact string "true", which is what OK writes, checks the box. A missing key
            // (null) or any other text leaves it unchecked.
            checkBoxStartMinimized.Checked = "true".Equals(devices.GetByKey(Devices.DevicesStartMinimized));

            string lastDeviceUsed = devices.GetByKey(Devices.DevicesLastDeviceUsed);
            if (!string.IsNullOrEmpty(lastDeviceUsed))
            {
                MLastDeviceUsed = lastDeviceUsed;
                // The stored value is a device key such as "Device0", and in the Devices section
                // that key's value is the friendly name. A key that no longer exists gives an
                // empty name.
                MLastFriendlyName = devices.GetByKey(lastDeviceUsed) ?? string.Empty;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            Devices devices = new Devices("DesktopAuthenticator.ApplicationData.xsd");

            // Each UpdateByKey loads, changes and saves the whole file, so OK writes it four
            // times.
            devices.UpdateByKey(Devices.LabelTextColor, comboBoxLabelColor.Text);
            devices.UpdateByKey(Devices.CountdownTextColor, comboBoxCountdownColor.Text);
            devices.UpdateByKey(Devices.CountdownWaitTextColor, comboBoxCountdownWaitColor.Text);
            devices.UpdateByKey(Devices.DevicesStartMinimized, checkBoxStartMinimized.Checked ? "true" : "false");

            // Setting DialogResult closes a dialog that was opened modally.
            DialogResult = DialogResult.OK;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
    }
}
