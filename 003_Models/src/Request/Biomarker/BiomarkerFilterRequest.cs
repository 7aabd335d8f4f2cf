namespace Models.Request.Biomarker
{
    /// <summary>
    /// Paged biomarker query by id and part of the name.
    /// </summary>
    public class BiomarkerFilterRequest
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int page { get; set; }
        public int pageSize { get; set; }
        public RequestSort[] sort { get; set; }
    }
}
