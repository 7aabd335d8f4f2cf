using System.Collections.Generic;

namespace Models.Request.TissueProcessing
{
    public class StartTissueProcessingSessionRequest
    {
        public List<string> CassettesIds { get; set; }
        /// <summary>
        /// Starts the session even when some cassettes are held by another user.
        /// </summary>
        public bool IsForce { get; set; }
        /// <summary>
        /// Offset defaults to zero, and CassetteIds stays null when omitted.
        /// </summary>
        public int Offset { get; set; }
        public List<string> CassetteIds { get; set; }
    }
}
