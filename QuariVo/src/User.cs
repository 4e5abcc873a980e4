namespace QuariVo
{
    /// <summary>
    /// A user of the AuthServer, filled by FindUser
    /// </summary>
    public class User
    {
        public int Status { get; set; }
        public string LoginName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CellPhone { get; set; }
        public string Email { get; set; }
        public bool PasswordReset { get; set; }
        public bool BypassMFA { get; set; }
        public Device[] Devices { get; set; }
    }
}
