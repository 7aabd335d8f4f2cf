/*
 * Gathers what is entered when a specimen is received into one request, in three regions: patient,
 * case study and specimen. Each region has its own id field, so the three records are identified
 * independently of one another.
 */
using System;
using System.Collections.Generic;
using static Utilities.Constants;

namespace Models.Request.Specimen
{
    /// <summary>
    /// A specimen received at accession, with its patient and case study. A null id means a new
    /// record; empty patient fields leave an existing patient unchanged.
    /// </summary>
    public class AccessingSpecimenRequest
    {
        #region Patient
        public string PatientId { get; set; }
        public string PatientName { get; set; }
        public string PatientCode { get; set; }
        public string CMND { get; set; }
        public string Address { get; set; }
        public string PatientSex { get; set; }
        public string PhoneNo { get; set; }
        public string BHYT { get; set; }
        /// <summary>
        /// Only the birth year is taken, and it may be left null.
        /// </summary>
        public int? YOB { get; set; }
        public DateTime? ExpireDateBHYT { get; set; }
        #endregion

        #region Case study
        public string CaseStudyId { get; set; }
        public string OBRCode { get; set; }
        public string VisitCode { get; set; }
        public string ModalityDoctorId { get; set; }
        public string ModalityDoctor { get; set; }
        public DateTime? ModalityTime { get; set; }
        public string OrderTypeId { get; set; }
        /// <summary>
        /// Not nullable, so an unset technique reads as the enum's default value rather than as
        /// missing.
        /// </summary>
        public PathologyTechnique PathologyTechnique { get; set; }
        public string OrderFacility { get; set; }
        public string ClinicalDiagnosis { get; set; }
        public string SpecimenDescription { get; set; }
        public string SourceHospitalId { get; set; }
        public string SourceHospital { get; set; }
        public DateTime? SpecimenExpectedDate { get; set; }
        /// <summary>
        /// Starts as an empty list, so reading it needs no null check unless a null is assigned.
        /// </summary>
        public List<string> BiomarkerIds { get; set; } = new List<string>();
        #endregion

        #region Specimen
        public string SpecimenId { get; set; }
        public string SpecimensCode { get; set; }
        public string BodyPartId { get; set; }
        public string BodyPart { get; set; }
        /// <summary>
        /// Also not nullable; when unset it takes the enum's default value.
        /// </summary>
        public SpecimentStatus SpecimenStatus { get; set; }
        public DateTime? SpecimensDate { get; set; }
        /// <summary>
        /// Nullable like SmearType and IsAgarGel, so each of them may be left out.
        /// </summary>
        public DecalcificationType? DecalcificationType { get; set; }
        public SmearType? SmearType { get; set; }
        public bool? IsAgarGel { get; set; }
        public string AttachmentFile { get; set; }
        #endregion
    }
}
