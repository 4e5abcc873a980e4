/*
 * Tests the device settings store and the settings dialog against a new application data folder
 * for each test. Devices are added, looked up by name, given stored values and removed. Missing
 * keys are read back. The dialog's choices are read back after OK.
 */
using System.Windows.Forms;
using DesktopAuthenticator;
using Xunit;

namespace Security.Tests;

public class SettingsTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test starts from an empty settings
    /// folder.
    /// </summary>
    public SettingsTests()
    {
        TestSupport.UseNewAppData();
    }

    [Fact]
    public void DeviceIsAddedFoundReadBackAndRemovedWithItsValues()
    {
        // AddDevice returns the key that LocalStorage uses to hold that device's values. After two
        // AddNew calls on the same key, "3" is the value read back.
        string key = new Devices(TestSupport.Schema).AddDevice("Office");
        new LocalStorage(key, TestSupport.Schema).AddNew(LocalStorage.DeviceOtpType, "1");
        new LocalStorage(key, TestSupport.Schema).AddNew(LocalStorage.DeviceOtpType, "3");

        Devices devices = new Devices(TestSupport.Schema);
        Assert.Equal(key, devices.FindDevice("Office"));
        Assert.Equal(new object[] { "Office" }, devices.GetDeviceList().ToArray());
        Assert.Equal("3", new LocalStorage(key, TestSupport.Schema).GetByKey(LocalStorage.DeviceOtpType));
        Assert.NotEqual(key, devices.AddDevice("Home"));

        // Removing a device also drops the values stored under its key, as the null read at the
        // end shows.
        devices.RemoveDevice("Office");
        Assert.Null(devices.FindDevice("Office"));
        Assert.Equal(new object[] { "Home" }, devices.GetDeviceList().ToArray());
        Assert.Null(new LocalStorage(key, TestSupport.Schema).GetByKey(LocalStorage.DeviceOtpType));
    }

    [Fact]
    public void MissingKeyGivesNullButMissingColorGivesItsDefault()
    {
        Devices devices = new Devices(TestSupport.Schema);

        // The last used device has no stored value and reads as null, while the colour keys fall
        // back to a non-empty default.
        Assert.Null(devices.GetByKey(Devices.DevicesLastDeviceUsed));
        Assert.False(string.IsNullOrEmpty(devices.GetByKey(Devices.LabelTextColor)));
        Assert.False(string.IsNullOrEmpty(devices.GetByKey(Devices.CountdownWaitTextColor)));
    }

    [Fact]
    public void FormSettingsSavesWhatWasChosen()
    {
        using (FormSettings settings = new FormSettings())
        {
            settings.Show();
            // The dialog's private controls are set through reflection, and the OK handler is
            // called directly instead of a click, with null and EventArgs.Empty as its arguments.
            TestSupport.Field<ComboBox>(settings, "comboBoxLabelColor").SelectedItem = "DarkGreen";
            TestSupport.Field<CheckBox>(settings, "checkBoxStartMinimized").Checked = true;
            TestSupport.Call(settings, "buttonOK_Click", null, System.EventArgs.Empty);

            Assert.Equal(DialogResult.OK, settings.DialogResult);
        }

        // A new Devices reads the saved values, so this proves the dialog wrote them out; the
        // checkbox is stored as the string "true".
        Devices devices = new Devices(TestSupport.Schema);
        Assert.Equal("DarkGreen", devices.GetByKey(Devices.LabelTextColor));
        Assert.Equal("true", devices.GetByKey(Devices.DevicesStartMinimized));
    }
}
