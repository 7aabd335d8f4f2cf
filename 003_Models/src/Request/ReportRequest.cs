/*
 * UpdateReportRequest holds the five report text sections, and ReportRequest reuses them and adds
 * the id of the case study the report belongs to.
 */
using System.ComponentModel.DataAnnotations;

namespace Models.Request
{
    public class ReportRequest : UpdateReportRequest
    {
        /// <summary>
        /// A non-null id must be exactly 24 characters; a null one passes.
        /// </summary>
        [StringLength(24, MinimumLength = 24, ErrorMessage = "Id không hợp lệ")]
        public string CaseStudyId { get; set; }
    }

    public class UpdateReportRequest
    {
        public string MicrobodyDescribe { get; set; }
        public string Diagnose { get; set; }
        public string Discuss { get; set; }
        public string Recommendation { get; set; }
        public string Consultation { get; set; }
    }
}
