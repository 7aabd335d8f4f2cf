/*
 * Main stored record of a case, holding patient, hospital, body part and staff references together
 * with report text, dates, slide and cassette lists and workflow state. Related records are linked
 * by ObjectId-typed string fields and lists rather than embedded. The exception is
 * TrackPathologyData, a nested object that splits the case's cassette ids into separate lists by
 * method. Dates marked local are converted to local time when read back. CasestudyLogItem is a
 * plain log-entry shape with no storage options of its own.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Utilities;
using static Utilities.Constants;

namespace Models
{
    public class CaseStudy : MongoObject
    {
        /// <summary>
        /// Like the other ObjectId-represented strings in this class, a non-null value must be a
        /// valid 24-hex ObjectId or serialization fails.
        /// </summary>
        [BsonRepresentation(BsonType.ObjectId)]
        public string PatientId { get; set; }
        public string SourceHospital { get; set; }
        [BsonRepresentation(BsonType.ObjectId)]
        public string SourceHospitalId { get; set; }
        public string BodyPart { get; set; }
        [BsonRepresentation(BsonType.ObjectId)]
        public string BodyPartId { get; set; }
        public string BodyPartUserTyping { get; set; }
        [BsonRepresentation(BsonType.ObjectId)]
        public string BranchId { get; set; }
        public string BranchName { get; set; }

        public string ClinicalDiagnosis { get; set; }
        public string Diagnostic { get; set; }
        public string Conclusion { get; set; }
        public string ConclusionUnsigned { get; set; }
        public string RequestType { get; set; }// Cytology, Histopathology

        public string Description { get; set; }

        /// <summary>
        /// The driver stores DateTimes as UTC. This option makes the value come back as local time
        /// on read, as for every date in this class marked the same way.
        /// </summary>
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime? CreatedTime { get; set; }

        public string ModalityCode { get; set; }
        public string ModalityName { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime? ModalityTime { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime? EstimateDate { get; set; }

        /// <summary>
        /// The representation applies to each element, so every id in the list is stored as an
        /// ObjectId.
        /// </summary>
        [BsonRepresentation(BsonType.ObjectId)]
        public List<string> SlideIds { get; set; }

        public int State { get; set; }

        public string CSType { get; set; }

        public string VisitCode { get; set; }

        public string Technician { get; set; }
        [BsonRepresentation(BsonType.ObjectId)]
        public string TechnicianId { get; set; }

        [BsonRepresentation(BsonType.ObjectId)]
        public string ReportPrinterId { get; set; }

        public string SpecimensCode { get; set; }
        public string SpecimensName { get; set; }

        public string OBRCode { get; set; }//hl7 result
        public string ORCCode { get; set; }//hl7 order

        public string PatientName { get; set; }
        public string PatientUnsignedName { get; set; }
        public string PatientCode { get; set; }
        public string PatientFrom { get; set; }

        public int NumberOfSlide { get; set; }
        public int NumberOfSlideManual { get; set; }

        /// <summary>
        /// Initialised empty, like the other list properties in this class, so items can be added
        /// to a new case without a null check.
        /// </summary>
        public List<string> PrintKeyImages { get; set; }= new List<string>();

        public string ModalityDoctor { get; set; }

        [BsonRepresentation(BsonType.ObjectId)]
        public string ModalityDoctorId { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime? ReceiveDate { get; set; }
        public string Quantity { get; set; }
        public int SlideCount { get; set; }

        public bool IsPrint { get; set; }

        public List<string> LabeledUsers { get; set; } = new List<string>();

        public List<string> LabeledApproveUsers { get; set; } = new List<string>();

        public LabelStatus LabelStatus { get; set; }

        /// <summary>
        /// Nullable, so a case can carry no labelling mode at all, unlike LabelStatus, which always
        /// has a value.
        /// </summary>
        public LabelingMode ?LabelingMode { get; set; }

        public bool IsElients { get; set; }

        public int ShareTime { get; set; }

        //////////////////////////////// Specimens tracking
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime? MixSpecimensTime { get; set; }
        /// <summary>
        /// Unlike most user ids in this class, this one and MakeTemplatesUserId are stored as plain
        /// strings, not ObjectIds.
        /// </summary>
        public string MixSpecimensUserId { get; set; }
        public string MixSpecimensUserName { get; set; }
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime? MakeTemplatesTime { get; set; }
        public string MakeTemplatesUserId { get; set; }
        public string MakeTemplatesUserName { get; set; }
        public string PredictType { get; set; }
        public bool PredictStatus { get; set; }

        /// <summary>
        /// Maps the stored code to its display label: "0" gives the cytology label and "1" the
        /// histopathology label, matching the RequestType comment. Any other value, including null,
        /// falls to the default branch and returns an empty string.
        /// </summary>
        public string GetStringRequestType()
        {
            switch (this.RequestType)
            {
                case "0":
                    return "Tế bào học";
                case "1":
                    return "Mô bệnh học";
                default:
                    return "";
            }
        }

        [BsonRepresentation(BsonType.ObjectId)]
        public string SpecimenReceiverId { get; set; }
        public string SpecimenReceiverName { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime? SpecimensDate { get; set; }

        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime? SpecimensSentDate { get; set; }

        #region "Update PCLS-NEW"
        public string OrderFacility { get; set; }
        public string NumberOfSpecimensReceived { get; set; }
        public string NumberOfBlocks { get; set; }
        public string Notes { get; set; }
        public int CsStatus { get; set; } = 0;
        public string SurgicalMethod { get; set; }
        public string Surgeon { get; set; }
        public string Specimen { get; set; }
        public PathologyTechnique PathologyTechnique { get; set; }
        public GrossingData GrossingData { get; set; }

        [BsonRepresentation(BsonType.ObjectId)]
        public string CurrentUserId { get; set; }
        public string CurrentUserFullname { get; set; }

        [BsonRepresentation(BsonType.ObjectId)]
        public List<string> BiomarkerIds { get; set; } = new List<string>();
        [BsonRepresentation(BsonType.ObjectId)]
        public List<string> BiomarkerActiveIds { get; set; } = new List<string>();

        [BsonRepresentation(BsonType.ObjectId)]
        public string OrderTypeId { get; set; }

        public string SpecimenDescription { get; set; }
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime? SpecimenExpectedDate { get; set; }
        public bool IsMatch { get; set; }
        [BsonRepresentation(BsonType.ObjectId)]
        public string SpecimenId { get; set; }

        [BsonRepresentation(BsonType.ObjectId)]
        public List<string> CassetteIds { get; set; } = new List<string>();
        [BsonRepresentation(BsonType.ObjectId)]
        public List<string> CassetteSlideIds { get; set; } = new List<string>();

        /// <summary>
        /// Stored as plain strings, unlike the ObjectId-typed id lists around it.
        /// </summary>
        public List<string> DoctorReadIds { get; set; } = new List<string>();
        #endregion

        public TrackPathologyData TrackPathologyData { get; set; }
    }

    /// <summary>
    /// Unknown fields in a stored document are skipped on read instead of raising a deserialization
    /// error. Each cassette group below starts as an empty list.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class TrackPathologyData
    {
        [BsonRepresentation(BsonType.ObjectId)]
        public List<string> CassetteIdsHistology { get; set; } = new List<string>();

        [BsonRepresentation(BsonType.ObjectId)]
        public List<string> CassetteIdsBoneHistopathology { get; set; } = new List<string>();

        [BsonRepresentation(BsonType.ObjectId)]
        public List<string> CassetteIdsCryosectionHistology { get; set; } = new List<string>();

        [BsonRepresentation(BsonType.ObjectId)]
        public List<string> CassetteIdsCytology { get; set; } = new List<string>();

        [BsonRepresentation(BsonType.ObjectId)]
        public List<string> CassetteIdsCellBlock { get; set; } = new List<string>();

        [BsonRepresentation(BsonType.ObjectId)]
        public List<string> CassetteIdsHIC { get; set; } = new List<string>();

        /// <summary>
        /// The only list in this class without the ObjectId representation, so its ids are stored
        /// as plain strings.
        /// </summary>
        public List<string> CassetteIdsHIC_HE { get; set; } = new List<string>();

        [BsonRepresentation(BsonType.ObjectId)]
        public List<string> CassetteIdsAvailMatch { get; set; } = new List<string>();

        [BsonRepresentation(BsonType.ObjectId)]
        public string CassetteSmearingId { get; set; }
        public int AmountCytologyCassetteSlide { get; set; }
    }

    /// <summary>
    /// Time has no date option, so the driver's default applies and the value comes back as UTC
    /// when read from BSON.
    /// </summary>
    public class CasestudyLogItem
    {
        public string Username { get; set; }
        public string Info { get; set; }
        public LogType LogType { get; set; }
        public string MicrobodyDescribe { get; set; }
        public string Diagnose { get; set; }
        public string Discuss { get; set; }
        public string Recommendation { get; set; }
        public string Consultation { get; set; }

        public DateTime Time { get; set; }
        public string OtherInfo { get; set; }
    }
}
