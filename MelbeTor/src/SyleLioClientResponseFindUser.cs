using System;

using System.Linq;


namespace MelbeTor
{  
    /// <summary>
    /// SyleLioClientResponseFindUser object inherits from SyleLioClientResponse
    /// Results returned from FindUser
    /// Contains number of devices for a SyleLio userid
    /// </summary>
    public class SyleLioClientResponseFindUser : SyleLioClientResponse
    {
        /// <summary>
        /// The device count is kept as text. It defaults to "0" so that a default-built response
        /// reports no devices.
        /// </summary>
        private string _numberDevices = "0";

        /// <summary>
        /// numberDevices is stored unparsed, so callers must convert it to a number themselves.
        /// </summary>
        public SyleLioClientResponseFindUser(Int16 errorCode,
                                                             string errorMsg,
                                                             string numberDevices)
        {
            this.ErrorMsg = errorMsg;
            this.ErrorCode = errorCode;
            _numberDevices = numberDevices;
        }

        public SyleLioClientResponseFindUser() : base()
        {
        }

        public string Devices
        {
            get { return _numberDevices; }
            set { _numberDevices = value; }
        }

    }
}
