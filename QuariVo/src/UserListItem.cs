namespace QuariVo
{
    /// <summary>
    /// One user found by FindUsers
    /// </summary>
    public class UserListItem
    {
        public string LoginName { get; set; }
        public int Id { get; set; }
    }
}
