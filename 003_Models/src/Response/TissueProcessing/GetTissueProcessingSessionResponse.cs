using System;
using System.Collections.Generic;
using static Utilities.Constants;

namespace Models.Response.TissueProcessing
{
    /// <summary>
    /// A tissue processing session with its batch number and cassettes.
    /// </summary>
    public class GetTissueProcessingSessionResponse
    {
        public string SessionId { get; set; }
        public int Mode { get; set; }
        public DateTime CreatedDate { get; set; }
        public int NumOrder { get; set; }
        public SESSION_STATUS SessionStatus { get; set; }
        public int CountDownSecond { get; set; }
        public List<Models.Cassette> Cassettes { get; set; }
    }
}
