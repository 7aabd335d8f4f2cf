/*
 * Returns a slide's summary with the same fields as the cassette lookup; CassetteBatchNumOrder may
 * be null, while YOB, a plain int, reads 0 when unset.
 */
using static Utilities.Constants;

namespace Models.Response.CassetteSlideTray
{
    public class GetCassetteSlideByCodeResponse
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public CASESTUDY_STATUS Status { get; set; }
        public string CurrentUserFullname { get; set; }
        public int? CassetteBatchNumOrder { get; set; }
        public string PatientId { get; set; }
        public string PatientName { get; set; }
        public int YOB { get; set; }
        public string PatientsSex { get; set; }
        public PathologyTechnique PathologyTechnique { get; set; }
        public string OBRCode { get; set; }
        public string OrderTypeName { get; set; }
    }
}
