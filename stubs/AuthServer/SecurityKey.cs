// Stand-in for the auth server, which this project can't have: see README.md.
using System;

namespace AuthServer
{
    /// <summary>
    /// A user's security key, made with its U2F device by add_u2f_device, whose id it takes
    /// </summary>
    public class SecurityKey
    {
        public int Id;
        public string Name;
        public string KeyHandle;
        public DateTime LastUpdateDate = DateTime.UtcNow;
    }
}
