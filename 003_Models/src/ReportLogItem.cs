/*
 * Holds one report log line: the user, the info text, the five report sections and the time as
 * text.
 */
namespace Models
{
    public class ReportLogItem
    {
        public string Username { get; set; }
        public string Info { get; set; }
        public string MicrobodyDescribe { get; set; }
        public string Diagnose { get; set; }
        public string Discuss { get; set; }
        public string Recommendation { get; set; }
        public string Consultation { get; set; }
        public string Time { get; set; }
    }
}
