namespace QuariVo
{
    /// <summary>
    /// The account of a mobile session token, filled by FindAccountByMobileSessionToken
    /// </summary>
    public class Partner
    {
        public int PartnerId { get; set; }
        public string Username { get; set; }
    }
}
