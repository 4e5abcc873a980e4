using System;
using System.Net.NetworkInformation;

using System.Resources;
using System.Web;

namespace MelbeTor
{
    /// <summary>
    /// The SyleLioClientResponse object is returned by every method in MelbeTor
    /// Contains info regarding any errors that occur while executing routines
    /// </summary>
    public class SyleLioClientResponse
    {
        /// <summary>
        /// Starts empty so that ErrorMsg after the default constructor reads as "" rather than
        /// null.
        /// </summary>
        private string _mErrorMsg = string.Empty;

        /// <summary>
        /// errorMsg is stored as given, so passing null makes ErrorMsg null.
        /// </summary>
        public SyleLioClientResponse(Int16 errorCode, string errorMsg)
        {
            _mErrorMsg = errorMsg;
            ErrorCode = errorCode;
        }

        public SyleLioClientResponse()
        {
            ErrorCode = 0;
        }

        public string ErrorMsg
        {
            get { return _mErrorMsg; }
            set { _mErrorMsg = value; }
        }

        public Int16 ErrorCode { get; set; }
    }
}
