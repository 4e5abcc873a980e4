// Stand-in for the auth server, which this project can't have: see README.md.
namespace AuthServer
{
    /// <summary>
    /// A service provider account, made by EnrollCompany.aspx
    /// </summary>
    public class Account
    {
        public int Id;
        public string Login;
        public string Password;
        public string CompanyName;
    }
}
