/*
 * Carries the result of a company enrollment. It holds the error code and message from the base
 * response, plus the account login and password returned for the new account. Callers fill it
 * either through the four-argument constructor or through the property setters.
 */
using System;

using System.Linq;


namespace MelbeTor
{   
    /// <summary>
    /// SyleLioClientResponseEnrollCompany object inherits from SyleLioClientResponse
    /// Results returned from EnrollCompany
    /// Contains Account Login and Password
    /// </summary>
    public class SyleLioClientResponseEnrollCompany : SyleLioClientResponse
    {
        /// <summary>
        /// Both fields start empty, so an instance built with the parameterless constructor returns
        /// "" rather than null for the login and the password.
        /// </summary>
        private string _mAccountLogin = string.Empty;
        private string _mAccountLoginPassword = string.Empty;

        public SyleLioClientResponseEnrollCompany(Int16 errorCode,
                                                             string errorMsg,
                                                             string accountLogin,
                                                             string accountPassword)
        {
            this.ErrorMsg = errorMsg;
            this.ErrorCode = errorCode;
            _mAccountLogin = accountLogin;
            _mAccountLoginPassword = accountPassword;
        }

        public SyleLioClientResponseEnrollCompany() : base()
        {
        }

        public string AccountLogin
        {
            get { return _mAccountLogin; }
            set { _mAccountLogin = value; }
        }

        public string AccountPassword
        {
            get {return _mAccountLoginPassword;}
            set {_mAccountLoginPassword  = value;}
        }

    }
}
