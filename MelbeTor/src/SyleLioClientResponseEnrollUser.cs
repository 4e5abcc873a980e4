using System;

using System.Linq;


namespace MelbeTor
{
    /// <summary>
    /// SyleLioClientResponseEnrollUser object inherits from SyleLioClientResponse
    /// Results returned from EnrollUser method
    /// Contains SyleLio service respons information in response to EnrollUser request
    /// </summary>
    public class SyleLioClientResponseEnrollUser : SyleLioClientResponse
    {
        private string _mDeviceId = string.Empty;

        /// <summary>
        /// These arguments replace the base defaults. deviceId is kept as given, so a null argument
        /// leaves DeviceId null rather than empty.
        /// </summary>
        public SyleLioClientResponseEnrollUser(Int16 errorCode,
                                                             string errorMsg,
                                                             string deviceId)
        {
            this.ErrorMsg = errorMsg;
            this.ErrorCode = errorCode;
            _mDeviceId = deviceId;
        }

        /// <summary>
        /// DeviceId stays empty with this constructor.
        /// </summary>
        public SyleLioClientResponseEnrollUser() : base()
        {
        }

        public string DeviceId
        {
            get { return _mDeviceId; }
            set { _mDeviceId = value; }
        }

    }
}
