using System.Collections.Generic;

namespace Models.Request.Sectioning
{
    /// <summary>
    /// The slides of a cassette whose labels are to be printed.
    /// </summary>
    public class GetCassetteSlideLabelsRequest
    {
        public string CaseStudyId { get; set; }
        public string CassetteId { get; set; }
        public List<string> CassetteSlideIds { get; set; }
    }
}
