using System.Collections.Generic;
using static Utilities.Constants;

namespace Models.Request.Specimen
{
    /// <summary>
    /// Paged specimen query; a null or empty filter is not applied, page size 0 returns all.
    /// </summary>
    public class GetSpecimenRequest
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string CaseStudyId { get; set; }
        public string PatientId { get; set; }
        public List<CASESTUDY_STATUS> status { get; set; }
        public int page { get; set; }
        public int pageSize { get; set; }
        public RequestSort[] sort { get; set; }
    }
}
