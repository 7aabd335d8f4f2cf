/*
 * Declares the shapes for case-study input, case-study list queries and exports, key-image and
 * label requests, and per-cassette slide counts. CaseStudyRequest extends CaseStudyInfoRequest
 * with two ids, and ExportCaseStudysRequest extends GetCaseStudysRequest with a column list, so
 * each base's fields and attribute rules carry into the derived type. Checks come from
 * data-annotation attributes: StringLength(24, MinimumLength = 24) demands exactly 24 characters,
 * the hex length of a MongoDB ObjectId, yet lets null through unless Required is also present.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using static Utilities.Constants;

namespace Models.Request
{
    public class CaseStudyRequest : CaseStudyInfoRequest
    {
        /// <summary>
        /// A missing Id passes, but any supplied Id shorter or longer than 24 characters fails with
        /// the given message; PatientId follows the same rule.
        /// </summary>
        [StringLength(24, MinimumLength = 24, ErrorMessage = "Id không hợp lệ")]
        public string Id { get; set; }
        [StringLength(24, MinimumLength = 24, ErrorMessage = "Id không hợp lệ")]
        public string PatientId { get; set; }
    }
    public class CaseStudyInfoRequest
    {
        /// <summary>
        /// The same 24-character rule as the derived type's ids applies here, and null is accepted.
        /// </summary>
        [StringLength(24, MinimumLength = 24, ErrorMessage = "Id không hợp lệ")]
        public string BranchId { get; set; }
        public string BodyPart { get; set; }
        public string BodyPartId { get; set; }
        public string BodyPartUserTyping { get; set; }
        public string ClinicalDiagnosis { get; set; }
        public string RequestType { get; set; }
        public string Description { get; set; }
        public string SourceHospital { get; set; }
        public string SourceHospitalId { get; set; }
        public DateTime? SpecimensDate { get; set; }
        public DateTime? CreateTime { get; set; }
        public string ModalityDoctor { get; set; }
        public string ModalityDoctorId { get; set; }
        public string ModalityCode { get; set; }
        public string ModalityName { get; set; }
        public DateTime? ModalityTime { get; set; }
        public DateTime? ReceiveDate { get; set; }
        public DateTime? SpecimensSentDate { get; set; }
        public string OrderFacility { get; set; }
        public string Quantity { get; set; }
        /// <summary>
        /// This is a plain int, so it reads 0 when the request omits it.
        /// </summary>
        public int NumberOfSlideManual { get; set; }//số slide theo quy định
        /// <summary>
        /// With this attribute the MongoDB driver stores each list entry as an ObjectId, so entries
        /// must be valid 24-hex-digit strings when the object is serialized to BSON; the list
        /// starts empty, not null.
        /// </summary>
        [BsonRepresentation(BsonType.ObjectId)]
        public List<string> BiomarkerIds { get; set; } = new List<string>();
        public string Technician { get; set; }
        public string TechnicianId { get; set; }
        public DateTime? MixSpecimensTime { get; set; }
        public string MixSpecimensUserId { get; set; }
        public DateTime? MakeTemplatesTime { get; set; }
        public string MakeTemplatesUserId { get; set; }
        public string PredictType { get; set; }
        public string SpecimenReceiverId { get; set; }
        public string SpecimenReceiverName { get; set; }
        public string NumberOfSpecimensReceived { get; set; }
        public string NumberOfBlocks { get; set; }
        public string Notes { get; set; }
        public int CsStatus { get; set; }
        public string SurgicalMethod { get; set; }
        public string Surgeon { get; set; }
        public string Specimen { get; set; }
        public string SpecimentFile { get; set; }
        public string SpecimenSource { get; set; }
        public PathologyTechnique PathologyTechnique { get; set; }
        public SpecimentStatus SpecimentStatus { get; set; }
        public string SpecimenDescription { get; set; }
        public DateTime? SpecimenExpectedDate { get; set; }//thời gian dự kiến xuất kết quả
        public string OrderTypeId { get; set; }
        /// <summary>
        /// Not initialized, so it stays null when the request carries no cassettes, unlike
        /// BiomarkerIds.
        /// </summary>
        public List<CaseStudyCassetteDTO> Cassettes { get; set; }
        public DecalcificationType? DecalcificationType { get; set; }
        public bool? IsAgarGel { get; set; }
        public SmearType? SmearType { get; set; }
        /// <summary>
        /// Null is allowed, but a supplied value longer than 15 characters fails validation.
        /// </summary>
        [MaxLength(15)]
        public string VisitCode { get; set; }

        #region thiết kế lại
        public string OBRCode { get; set; }
        public string SpecimensCode { get; set; }
        #endregion
    }
    public class GetCaseStudysRequest
    {
        public string id { get; set; }
        public string patientName { get; set; }
        public string patientId { get; set; }
        public string patientCode { get; set; }
        public string requestType { get; set; }
        public string from { get; set; }
        public string to { get; set; }
        public string approveFrom { get; set; }
        public string approveTo { get; set; }
        /// <summary>
        /// Both default to 0 when the query leaves them out, and nothing here checks their range.
        /// </summary>
        public int page { get; set; }
        public int pageSize { get; set; }
        public string status { get; set; }
        public string conclusion { get; set; }
        public string diagnose { get; set; }
        public string specimensCode { get; set; }
        public string obrCode { get; set; }
        public int isPrint { get; set; }
        public int isApprove { get; set; }
        public int hasSlide { get; set; }
        public int hasConclusion { get; set; }
        public string BranchId { get; set; }
        /// <summary>
        /// Each entry pairs a field name with a direction string, and no values are checked here.
        /// </summary>
        public RequestSort[] sort { get; set; }
        public List<int> CsStatus { get; set; }
        public string orderFrom { get; set; }
        public string orderTo { get; set; }
        public bool isOwnerOrWait { get; set; }
        public PathologyTechnique pathologyTechnique { get; set; }
    }
    public class ExportCaseStudysRequest : GetCaseStudysRequest
    {
        /// <summary>
        /// Adds a column list on top of every list filter inherited from GetCaseStudysRequest.
        /// </summary>
        public List<MSimpleColumn> Cols { get; set; }
    }
    public class RequestSort
    {
        public string field { get; set; }
        public string dir { get; set; }
    }
    public class CaseStudyKeyImageRequest
    {
        /// <summary>
        /// Required also rejects null, empty and whitespace-only ids, so together with the length
        /// rule the id must be exactly 24 characters.
        /// </summary>
        [Required]
        [StringLength(24, MinimumLength = 24, ErrorMessage = "Id không hợp lệ")]
        public string CaseStudyId { get; set; }
        public List<string> KeyImageIds { get; set; }
    }
    /// <summary>
    /// Adds a required label status to the members TakeSkipRequest declares.
    /// </summary>
    public class CaseStudyLabelRequest : TakeSkipRequest
    {
        [Required]
        public LabelStatus LabelStatus { get; set; }
    }
    public class CaseStudyCassetteDTO
    {
        public string Code { get; set; }
        public int NSlides { get; set; }
    }
}
