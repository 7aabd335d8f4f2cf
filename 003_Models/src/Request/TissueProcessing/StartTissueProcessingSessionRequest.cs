using System.Collections.Generic;

namespace Models.Request.TissueProcessing
{
    public class StartTissueProcessingSessionRequest
    {
        /// <summary>
        /// Offset defaults to zero, and CassetteIds stays null when omitted.
        /// </summary>
        public int Offset { get; set; }
        public List<string> CassetteIds { get; set; }
    }
}
