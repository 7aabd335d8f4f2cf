using static Utilities.Constants;

namespace Models
{
    /// <summary>
    /// A slide by id, code and status.
    /// </summary>
    public class CassetteSlideResponse
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public CASESTUDY_STATUS Status { get; set; }
    }
}
