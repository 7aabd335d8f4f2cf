namespace Models
{
    /// <summary>
    /// A free-text field of the pap smear report, by name, with its text.
    /// </summary>
    public class TextField
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
