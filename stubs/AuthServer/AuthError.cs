// Stand-in for the auth server, which this project can't have: see README.md.
using System;
using MelbeTor;

namespace AuthServer
{
    /// <summary>
    /// A request that fails with one of MelbeTor.ErrorCodes (or 9999)
    /// </summary>
    public class AuthError : Exception
    {
        public AuthError(ErrorCodes code, string message) : this((int)code, message)
        {
        }

        public AuthError(int code, string message) : base(message)
        {
            Code = code;
        }

        public int Code { get; }
    }
}
