using System;
using System.Linq;


namespace MelbeTor
{
    /// <summary>
    /// Class inherits from SyleLioClientResponse
    /// Is returned by MelbeTor ProvisionQrCode method
    /// Contains SyleLio Service Response to a QrCode Provision call
    /// </summary>
    public class SyleLioClientResponseProvisionQrCode : SyleLioClientResponse
    {
        private string _mQrCodeUrl = string.Empty;

        /// <summary>
        /// These arguments overwrite the base defaults. qrCodeUrl is stored as given, with no check
        /// that it is a URL.
        /// </summary>
        public SyleLioClientResponseProvisionQrCode(Int16 errorCode,
                                                             string errorMsg,
                                                             string qrCodeUrl)
        {
            this.ErrorMsg = errorMsg;
            this.ErrorCode = errorCode;
            _mQrCodeUrl = qrCodeUrl;
        }

        /// <summary>
        /// With this constructor, QrCodeUrl stays empty and ErrorCode stays 0.
        /// </summary>
        public SyleLioClientResponseProvisionQrCode() : base()
        {
        }

        public string QrCodeUrl
        {
            get { return _mQrCodeUrl; }
            set { _mQrCodeUrl = value; }
        }

    }
}
