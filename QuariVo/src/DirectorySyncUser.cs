namespace QuariVo
{
    /// <summary>
    /// A directory user sent by SyncDirectory
    /// </summary>
    public class DirectorySyncUser
    {
        public string LoginName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string CellPhone { get; set; }
    }
}
