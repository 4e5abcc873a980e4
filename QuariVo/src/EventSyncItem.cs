namespace QuariVo
{
    /// <summary>
    /// An audit log entry, filled by SyncEventLog
    /// </summary>
    public class EventSyncItem
    {
        public string Message { get; set; }
        public string Severity { get; set; }
        public int ResultCode { get; set; }
    }
}
