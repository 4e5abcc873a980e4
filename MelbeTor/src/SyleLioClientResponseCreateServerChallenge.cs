using System;

using System.Linq;


namespace MelbeTor
{
    /// <summary>
    /// SyleLioClientResponseCreateServerChallenge object inherits from SyleLioClientResponse
    /// Is returned by CreateServerChallenge method.
    /// Contains Sylelio service response to create server challenge call
    /// </summary>
    public class SyleLioClientResponseCreateServerChallenge : SyleLioClientResponse
    {
        private string _mOcraServerCode = string.Empty;

        /// <summary>
        /// The base default constructor runs first and sets an empty message and code 0. These
        /// arguments then overwrite both values. serverCode is stored as given, null included.
        /// </summary>
        public SyleLioClientResponseCreateServerChallenge(Int16 errorCode,
                                                             string errorMsg,
                                                             string serverCode) 
        {
            this.ErrorMsg = errorMsg;
            this.ErrorCode = errorCode;
            _mOcraServerCode = serverCode;
        }

        public SyleLioClientResponseCreateServerChallenge() : base()
        {
            this.ErrorCode = 0;
        }

        public string OcraServerCode
        {
            get { return _mOcraServerCode; }
            set { _mOcraServerCode = value; }
        }
    }
}
