namespace Models.Request
{
    /// <summary>
    /// A label's name, colour, priority and disabled flag.
    /// </summary>
    public class LabelRequest
    {
        public string Name { get; set; }
        public string Color { get; set; }
        public string Priority { get; set; }
        public bool Disable { get; set; }
    }
}
