namespace Models.Request
{
    /// <summary>
    /// Finds key images by title and region.
    /// </summary>
    public class KeyImageTitleRequest
    {
        public string title { get; set; }
        public int x { get; set; }
        public int y { get; set; }
        public int w { get; set; }
        public int h { get; set; }
    }
}
