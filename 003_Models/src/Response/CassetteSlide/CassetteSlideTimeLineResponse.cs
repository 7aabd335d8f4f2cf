/*
 * Returns one slide timeline entry with the stage, the responsible person, a non-nullable
 * processing status and an optional creation time.
 */
using System;
using static Utilities.Constants;

namespace Models.Response.CassetteSlide
{
    public class CassetteSlideTimeLineResponse
    {
        public string TimelineId { get; set; }
        public PATHOLOGY_STAGE PathologyStage { get; set; }
        public string PersonInChargeId { get; set; }
        public string PersonInChargeName { get; set; }
        public TimeNodeType ProcessingStatus { get; set; }
        public DateTime? CreatedDate { get; set; }
    }
}
