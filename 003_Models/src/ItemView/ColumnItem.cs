namespace Models.ItemView
{
    /// <summary>
    /// A column as one user sees it: its definition and whether it is shown.
    /// </summary>
    public class ColumnItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Tooltip { get; set; }
        public bool IsValid { get; set; }

        public ColumnItem()
        {
        }

        public ColumnItem(Column column, bool isShow)
        {
            Id = column.Id;
            Name = column.Name;
            Description = column.Description;
            Tooltip = column.Tooltip;
            IsValid = isShow;
        }
    }
}
