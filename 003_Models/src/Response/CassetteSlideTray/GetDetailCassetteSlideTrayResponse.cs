/*
 * Returns a tray with its header fields and the slides on it, each slide carrying its order
 * number, codes, status, current user and links to patient, cassette and case study.
 */
using System.Collections.Generic;
using static Utilities.Constants;

namespace Models.Response.CassetteSlideTray
{
    public class GetDetailCassetteSlideTrayResponse
    {
        public string TrayId { get; set; }
        public int TrayNumOrder { get; set; }
        public TRAY_STATUS Status { get; set; }
        public PathologyTechnique PathologyTechnique { get; set; }
        public string DoctorReadId { get; set; }
        public string DoctorReadName { get; set; }
        /// <summary>
        /// Starts as an empty list, so a tray with no slides serializes as an empty array rather
        /// than null.
        /// </summary>
        public List<SlideOnCassetteSlideTrayResponse> Slides { get; set; } = new List<SlideOnCassetteSlideTrayResponse>();
    }

    public class SlideOnCassetteSlideTrayResponse
    {
        public int NumOrder { get; set; }
        public string SlideId { get; set; }
        public string SlideCode { get; set; }
        public string PatientId { get; set; }
        public string CassetteId { get; set; }
        public string CaseStudyId { get; set; }
        public string CassetteCode { get; set; }
        public CASESTUDY_STATUS Status { get; set; }
        public string CurrentUserFullname { get; set; }
    }
}
