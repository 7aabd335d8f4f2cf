/*
 * Describes one slide row in search results, linking it to its cassette, case study, patient, tray
 * and biomarker, with status, technique, expected date and storage expiry. DefaultMarkTypeId and
 * MarkTypeId are separate fields, so both values can be reported side by side.
 */
using System;
using static Utilities.Constants;

namespace Models.Response.CassetteSlide
{
    public class CassetteSlideSearchResponse
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string PatientId { get; set; }
        public string PatientName { get; set; }
        public string CassetteId { get; set; }
        public string StudyId { get; set; }
        public string OrderTypeName { get; set; }
        public string DefaultMarkTypeId { get; set; }
        public string MarkTypeId { get; set; }
        public string BiomarkerId { get; set; }
        public string BiomarkerName { get; set; }
        public string TrayId { get; set; }
        public CASESTUDY_STATUS Status { get; set; }
        public DateTime? SpecimenExpectedDate { get; set; }
        public PathologyTechnique PathologyTechnique { get; set; }
        public DateTime? ExpireStorageDate { get; set; }
        public string StorageCollectionId { get; set; }
    }
}
