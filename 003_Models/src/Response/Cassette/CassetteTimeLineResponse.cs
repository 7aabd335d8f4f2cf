/*
 * Returns one cassette timeline entry; unlike the case-study timeline, ProcessingStatus is a
 * non-nullable TimeNodeType, so it always carries a value.
 */
using System;
using static Utilities.Constants;

namespace Models.Response.Cassette
{
    public class CassetteTimeLineResponse
    {
        public string TimelineId { get; set; }
        public PATHOLOGY_STAGE PathologyStage { get; set; }
        public string PersonInChargeId { get; set; }
        public string PersonInChargeName { get; set; }
        public TimeNodeType ProcessingStatus { get; set; }
        public DateTime? CreatedDate { get; set; }
    }
}
