using static Utilities.Constants;

namespace Models.Request.CassetteBatch
{
    /// <summary>
    /// Paged cassette batch query by technique.
    /// </summary>
    public class CassetteBatchFilterRequest
    {
        public PathologyTechnique? PathologyTechnique { get; set; }
        public int page { get; set; }
        public int pageSize { get; set; }
        public RequestSort[] sort { get; set; }
    }
}
