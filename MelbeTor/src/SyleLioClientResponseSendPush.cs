using System;

using System.Linq;


namespace MelbeTor
{
    /// <summary>
    /// SyleLioClientResponseSendPush Class inherits from SyleLioClientResponse.
    /// Is returned by SendPush method
    /// Contains SyleLioClientResponse information for push send
    /// </summary>
    public class SyleLioClientResponseSendPush : SyleLioClientResponse
    {
        /// <summary>
        /// Defaults to empty, so PushToken is null only if null is passed in or assigned.
        /// </summary>
        string _pushToken = "";

        /// <summary>
        /// The base defaults are replaced first, then pushToken is stored exactly as given.
        /// </summary>
        public SyleLioClientResponseSendPush(Int16 errorCode,
                                                             string errorMsg,
                                                             string pushToken)
        {
            this.ErrorMsg = errorMsg;
            this.ErrorCode = errorCode;
            _pushToken  = pushToken;
        }

        public SyleLioClientResponseSendPush() : base()
        {
        }

        public string PushToken
        {
            get { return _pushToken; }
            set { _pushToken = value; }
        }

    }
}
