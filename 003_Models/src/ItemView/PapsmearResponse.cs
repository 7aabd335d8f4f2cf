using System.Collections.Generic;

namespace Models.ItemView
{
    /// <summary>
    /// A pap smear result: the observations and the report text.
    /// </summary>
    public class PapsmearResponse
    {
        public List<OTItem> OTItems { get; set; }
        public string Conclusion { get; set; }
        public string MicrobodyDescribe { get; set; }
        public string Recommendation { get; set; }
    }
}
