using System;

using System.Linq;


namespace MelbeTor
{
    /// <summary>
    /// SyleLioClientResponseCreateUserTransaction object inherits from SyleLioClientResponse
    /// Is returned by transaction creation method
    /// Contains SyleLio service response: ApprovalCode field returned for SyleLio transaction
    /// </summary>
    public class SyleLioClientResponseCreateUserTransaction : SyleLioClientResponse
    {
        private string _mApprovalCode = string.Empty;

        /// <summary>
        /// The base default constructor runs first, then its empty message and zero code are
        /// replaced. approvalCode is stored unchanged, so null passes through.
        /// </summary>
        public SyleLioClientResponseCreateUserTransaction(Int16 errorCode,
                                                             string errorMsg,
                                                             string approvalCode)
        {
            this.ErrorMsg = errorMsg;
            this.ErrorCode = errorCode;
            _mApprovalCode = approvalCode;
        }

        /// <summary>
        /// With this constructor, ApprovalCode stays empty and ErrorCode stays 0.
        /// </summary>
        public SyleLioClientResponseCreateUserTransaction() : base()
        {
        }

        public string ApprovalCode 
        {
            get { return _mApprovalCode; }
            set { _mApprovalCode = value; }
        }

    }
}
