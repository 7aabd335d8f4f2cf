/*
 * Flattens a report for display: its text sections, reading and approving doctor, times, state, a
 * Using field and an unsaved flag.
 */
namespace Models
{
    public class ReportItem
    {
        public string Id { get; set; }
        public string CaseStudyId { get; set; }
        public string MicrobodyDescribe { get; set; }
        public string Diagnose { get; set; }
        public string Discuss { get; set; }
        public string Recommendation { get; set; }
        public string Consultation { get; set; }
        public string ReadDoctor { get; set; }
        public string ReadDoctorId { get; set; }
        /// <summary>
        /// ReadTime and ApproveTime are already strings, so any formatting is done before they are
        /// set.
        /// </summary>
        public string ReadTime { get; set; }
        public string ApproveDoctor { get; set; }
        public string ApproveDoctorId { get; set; }
        public string ApproveTime { get; set; }
        public int State { get; set; }
        public string Using { get; set; }
        public bool UnSaved { get; set; }
    }
}
