using System.Collections.Generic;

namespace Models.Response.CassetteSlideTray
{
    /// <summary>
    /// A slide tray with its patient's name and the cassettes of its slides.
    /// </summary>
    public class CassetteSlideTrayResponse
    {
        public string Id { get; set; }
        public string PatientName { get; set; }
        public int NumOrder { get; set; }
        public List<CassetteResponse> Cassettes { get; set; } = new List<CassetteResponse>();
    }
}
