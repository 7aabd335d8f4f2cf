/*
 * FilterAndSortRequest holds a required and an optional filter and sort rule. VisitRequest bundles
 * case study, patient and report summaries, and the case study and patient parts add an Id and an
 * IsDirty flag to their base fields.
 */
using System.ComponentModel.DataAnnotations;
using Models.ItemView;

namespace Models.Request
{
    public class FilterAndSortRequest
    {
        [Required] public RoleFilter RoleFilter1 { get; set; }

        public RoleFilter RoleFilter2 { get; set; }

        [Required] public RoleSort RoleSort1 { get; set; }

        public RoleSort RoleSort2 { get; set; }
    }

    public class VisitRequest
    {
        /// <summary>
        /// Required on each part checks only that it is not null.
        /// </summary>
        [Required] public SummaryCaseStudyRequest CaseStudy { get; set; }
        [Required] public SummaryPatientRequest Patient { get; set; }
        [Required] public SummaryReportRequest Report { get; set; }
    }

    public class SummaryCaseStudyRequest : CaseStudyInfoRequest
    {
        /// <summary>
        /// This Id has no length check, unlike the 24-character ids elsewhere.
        /// </summary>
        public string Id { get; set; }

        public bool IsDirty { get; set; }
    }

    public class SummaryPatientRequest : PatientRequest
    {
        public string Id { get; set; }

        public bool IsDirty { get; set; }
    }
}
