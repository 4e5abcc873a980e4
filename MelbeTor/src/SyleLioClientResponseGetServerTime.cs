/*
 * Pairs a server time value, held as a long, with the base error code and message. The time comes
 * first in the constructor arguments, ahead of the code and the message.
 */
using System;

using System.Linq;


namespace MelbeTor
{
    /// <summary>
    /// Class SyleLioClientResponseGetServerTime inherits from SyleLioClientResponse
    /// Results returned from GetServerTime
    /// Contains SyleLio server time
    /// </summary>
    public class SyleLioClientResponseGetServerTime : SyleLioClientResponse
    {
        /// <summary>
        /// Starts at -1, and the parameterless constructor keeps that value, which marks that no
        /// server time was set.
        /// </summary>
        private long _mServerTime = -1;

        public SyleLioClientResponseGetServerTime(long serverTime,
                                                            Int16 errorCode,
                                                            string errorMsg) 
        {
            this.ErrorMsg = errorMsg;
            this.ErrorCode = errorCode;
            _mServerTime = serverTime;
        }

        public SyleLioClientResponseGetServerTime()
        {
        }

        public long ServerTime
        {
            get {return _mServerTime;}
            set { _mServerTime = value;}
        }


    }
}
