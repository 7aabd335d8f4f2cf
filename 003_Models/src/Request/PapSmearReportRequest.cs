/*
 * Submits a pap smear report for a case study: a free-text description, conclusion and
 * recommendation, plus an answer that can be true, false or unset for each OT id.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using static Utilities.Constants;

namespace Models.Request
{
    public class ObservationPapmearReportRequest
    {
        [StringLength(24, MinimumLength = 24, ErrorMessage = "Id không hợp lệ")]
        public string OTId { get; set; }
        /// <summary>
        /// Nullable, so an observation can be left unanswered instead of counting as false.
        /// </summary>
        public bool? ValueBoolean { get; set; }
    }

    public class PapmearReportRequest
    {
        [StringLength(24, MinimumLength = 24, ErrorMessage = "Id không hợp lệ")]
        public string CasestudyId { get; set; }
        public string MicrobodyDescribe { get; set; }
        public string Conclusion { get; set; }
        public string Recommendation { get; set; }
        /// <summary>
        /// The list must be present but may be empty.
        /// </summary>
        [Required] public List<ObservationPapmearReportRequest> Observations { get; set; }
    }
}
