// Stand-in for the auth server, which this project can't have: see README.md.
using System.Collections.Generic;

namespace AuthServer
{
    /// <summary>
    /// A user with its tokens, push devices and security keys
    /// </summary>
    public class StoredUser
    {
        public int Id;
        public string Login;
        public string Password;
        public string FirstName;
        public string LastName;
        public string Email;
        public string Mobile;
        public List<string[]> PushDevices = new List<string[]>();
        public List<SecurityKey> Keys = new List<SecurityKey>();
    }
}
