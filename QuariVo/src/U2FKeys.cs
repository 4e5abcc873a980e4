using System;

namespace QuariVo
{
    /// <summary>
    /// A user's security key, filled by GetKeys
    /// </summary>
    public class U2FKeys
    {
        public string KeyHandle { get; set; }
        public string AppId { get; set; }
        public string SecurityKeyName { get; set; }
        public string Version { get; set; }
        public int Id { get; set; }
        public DateTime LastUpdateDate { get; set; }
        public int State { get; set; }
    }
}
