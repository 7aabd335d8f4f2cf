namespace Models.Request.ReducingAgent
{
    /// <summary>
    /// Paged reducing agent query by id and part of the name.
    /// </summary>
    public class ReducingAgentFilterRequest
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int page { get; set; }
        public int pageSize { get; set; }
        public RequestSort[] sort { get; set; }
    }
}
