using System.Collections.Generic;

namespace Models.Response.TissueProcessing
{
    /// <summary>
    /// Result of starting a session; lists the codes of cassettes held by other users when the
    /// start was not forced.
    /// </summary>
    public class StartTissueProcessingSessionResponse
    {
        public List<string> ConflictCassetteCode { get; set; }
    }
}
