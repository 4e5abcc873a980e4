// Stand-in for the auth server, which this project can't have: see README.md.
namespace AuthServer
{
    /// <summary>
    /// A push authentication request and the answer tapped on it
    /// </summary>
    public class PushRequest
    {
        public int Id;
        public string ReqId;
        public string Username;
        public bool Approved;
    }
}
