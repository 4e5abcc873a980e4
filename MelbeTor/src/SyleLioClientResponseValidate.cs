/*
 * Holds the outcome of a device code validation: the base error code and message, a server code
 * and a string of offline codes. The constructor takes the server code before the offline codes,
 * and both are strings, so swapping those two arguments still compiles but stores each value in
 * the other's property.
 */
using System;

using System.Linq;


namespace MelbeTor
{
    /// <summary>
    /// SyleLioClientResponseValidate object inherits from SyleLioClientResponse
    /// Is returned by ValidateDeviceCode method
    /// Contains SyleLio service response to ValidateDeviceCode
    /// </summary>
    public class SyleLioClientResponseValidate : SyleLioClientResponse
    {
        /// <summary>
        /// Both strings default to empty, so a parameterless instance returns "" rather than null
        /// from either property.
        /// </summary>
        private string _mOcraServerCode = string.Empty;
        private string _mOffLineCodes = string.Empty;


        public SyleLioClientResponseValidate(Int16 errorCode,
                                                             string errorMsg,
                                                             string serverCode,
                                                             string offLineCodes) 
        {
            this.ErrorMsg = errorMsg;
            this.ErrorCode = errorCode;
            _mOcraServerCode = serverCode;
            _mOffLineCodes = offLineCodes;
        }

        public SyleLioClientResponseValidate() : base()
        {
        }

        public string OfflineCodes
        {
            get { return _mOffLineCodes; }
            set { _mOffLineCodes = value; }
        }

        public string OcraServerCode
        {
            get { return _mOcraServerCode; }
            set { _mOcraServerCode = value; }
        }

    }
}
