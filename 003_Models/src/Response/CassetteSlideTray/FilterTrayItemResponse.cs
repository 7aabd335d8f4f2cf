/*
 * Describes one tray in filtered results: order number, status, technique, send-out completion
 * time, reading doctor and an integer AmountIsMatched value.
 */
using System;
using static Utilities.Constants;

namespace Models.Response.CassetteSlideTray
{
    public class FilterTrayItemResponse
    {
        public string Id { get; set; }
        public int NumOrder { get; set; }
        public TRAY_STATUS Status { get; set; }
        public PathologyTechnique PathologyTechnique { get; set; }
        public DateTime? CompletedSendOutDate { get; set; }
        public string DoctorReadId { get; set; }
        public string DoctorReadName { get; set; }
        public int AmountIsMatched { get; set; }
    }
}
