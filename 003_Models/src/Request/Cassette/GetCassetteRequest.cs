using System.Collections.Generic;
using static Utilities.Constants;

namespace Models.Request.Cassette
{
    /// <summary>
    /// Paged cassette query; a null or empty filter is not applied, page size 0 returns all.
    /// </summary>
    public class GetCassetteRequest
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string CaseStudyId { get; set; }
        public string PatientId { get; set; }
        public string SpecimenId { get; set; }
        public string CassetteBatchId { get; set; }
        public bool? IsMissEmbed { get; set; }
        public bool? IsFrozenSection { get; set; }
        public List<CASESTUDY_STATUS> status { get; set; }
        /// <summary>
        /// Limits the list to the current user's cassettes and those waiting.
        /// </summary>
        public bool isOwnerOrWait { get; set; }
        public int page { get; set; }
        public int pageSize { get; set; }
        public RequestSort[] sort { get; set; }
    }
}
