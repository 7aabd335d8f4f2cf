namespace Models.Request.ICD10
{
    /// <summary>
    /// Paged ICD-10 query by id and part of the name.
    /// </summary>
    public class ICD10FilterRequest
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int page { get; set; }
        public int pageSize { get; set; }
        public RequestSort[] sort { get; set; }
    }
}
