/*
 * Request body carrying the ids of the slides whose staining is finished.
 */
using System.Collections.Generic;

namespace Models.Request.Staining
{
    public class FinishStainingRequest
    {
        public List<string> slideIds { get; set; }
    }
}
