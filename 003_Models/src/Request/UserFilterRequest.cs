using System.Collections.Generic;

namespace Models.Request
{
    /// <summary>
    /// Paged user query; a user must hold every role listed.
    /// </summary>
    public class UserFilterRequest
    {
        public List<string> Roles { get; set; }
        public int page { get; set; }
        public int pageSize { get; set; }
        public RequestSort[] sort { get; set; }
    }
}
