namespace Models
{
    /// <summary>
    /// One item kept in a storage tray section, by id and code.
    /// </summary>
    public class StorageTrayItem
    {
        public string Id { get; set; }
        public string Code { get; set; }
    }
}
