using System.Collections.Generic;
using static Utilities.Constants;

namespace Models.Request.CassetteSlide
{
    /// <summary>
    /// Paged slide query; a null or empty filter is not applied, page size 0 returns all.
    /// </summary>
    public class GetCassetteSlideRequest
    {
        public string Code { get; set; }
        public string CaseStudyId { get; set; }
        public string CassetteId { get; set; }
        public string PatientId { get; set; }
        public List<CASESTUDY_STATUS> status { get; set; }
        /// <summary>
        /// Limits the list to the current user's slides and those waiting.
        /// </summary>
        public bool isOwnerOrWait { get; set; }
        public int page { get; set; }
        public int pageSize { get; set; }
        public RequestSort[] sort { get; set; }
    }
}
