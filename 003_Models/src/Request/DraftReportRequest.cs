/*
 * Carries the five free-text sections of a draft report, each optional and unchecked here.
 */
namespace Models.Request
{
    public class DraftReportRequest
    {
        public string MicrobodyDescribe { get; set; }
        public string Diagnose { get; set; }
        public string Discuss { get; set; }
        public string Recommendation { get; set; }
        public string Consultation { get; set; }
    }
}
