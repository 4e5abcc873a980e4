/*
 * Wraps a ProvisionDevice object together with the base error code and message for a device
 * provisioning request. Unlike the other responses, the device argument comes first in the
 * constructor, ahead of the code and the message.
 */
using System;

using System.Linq;


namespace MelbeTor
{
    /// <summary>
    /// SyleLioClientResponseGetDeviceProvisionData object inherits from SyleLioClientResponse
    /// Results returned from GetDeviceProvisionData request
    /// Contains DeviceProvision details
    /// </summary>
    public class SyleLioClientResponseGetDeviceProvisionData : SyleLioClientResponse
    {
        public SyleLioClientResponseGetDeviceProvisionData(ProvisionDevice provisonDeviceInfo,
                                                            Int16 errorCode,
                                                            string errorMsg)
        {
            this.ErrorMsg = errorMsg;
            this.ErrorCode = errorCode;
            ProvisionDeviceData = provisonDeviceInfo;
        }

        public SyleLioClientResponseGetDeviceProvisionData() : base()
        {
            // With no result the device data is null, so callers must check it before reading any
            // of its members.
            ProvisionDeviceData = null;
        }

        public ProvisionDevice ProvisionDeviceData { get; set; }
    }
}
