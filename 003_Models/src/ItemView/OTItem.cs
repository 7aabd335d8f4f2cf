namespace Models.ItemView
{
    /// <summary>
    /// An observation type with the yes/no value observed for a case.
    /// </summary>
    public class OTItem
    {
        public string Id { get; set; }
        public string OTGroupId { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public bool? ValueBoolean { get; set; }
    }
}
