/*
 * Returns one case-study timeline entry: its id, the stage, the responsible person's id and name,
 * an optional node type and an optional time.
 */
using System;
using static Utilities.Constants;

namespace Models.Response.CaseStudy
{
    public class CaseStudyTimeLineResponse
    {
        public string TimelineId { get; set; }
        public PATHOLOGY_STAGE PathologyStage { get; set; }
        public string PersonInChargeId { get; set; }
        public string PersonInChargeName { get; set; }
        public TimeNodeType? TimeNodeType { get; set; }
        public DateTime? CreatedDate { get; set; }
    }
}
