/*
 * Request body carrying the ids of the cassette slides to de-assign.
 */
using System.Collections.Generic;

namespace Models.Request.Staining
{
    public class DeAssignRequest
    {
        public List<string> CassetteSlideIds { get; set; }
    }
}
