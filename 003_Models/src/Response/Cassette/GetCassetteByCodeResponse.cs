/*
 * Returns a cassette's summary with patient details. CassetteBatchNumOrder is nullable and may be
 * absent, while YOB is a plain int and reads 0 when never set.
 */
using static Utilities.Constants;

namespace Models.Response.Cassette
{
    public class GetCassetteByCodeResponse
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
