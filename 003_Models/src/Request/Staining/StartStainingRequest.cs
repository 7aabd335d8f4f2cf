/*
 * Request body with the slides to start staining and their mark type id.
 */
using System.Collections.Generic;

namespace Models.Request.Staining
{
    public class StartStainingRequest
    {
        public List<string> slideIds { get; set; }
        public string markTypeId { get; set; }
    }
}
