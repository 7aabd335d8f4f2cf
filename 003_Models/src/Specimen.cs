/*
 * Models a pathology specimen as one document with common data and storage data, plus two embedded
 * types for the grossing and cell-blocking steps. Specimen refers to its patient, case study,
 * cassettes and storage collection through ObjectId strings. It holds GrossingData and
 * CellBlockingData as embedded sub-documents. GrossingData holds the cassette code lists that
 * split cassettes into active, decalcification and cryosection groups, along with storage
 * placement.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Collections.Generic;
using static Utilities.Constants;

namespace Models
{
    public class Specimen : MongoObject
    {
        #region Common data
        public string Code { get; set; }
        [BsonRepresentation(BsonType.ObjectId)]
        public string BodyPartId { get; set; }
        public string BodyPart { get; set; }
        public DateTime? SpecimensDate { get; set; }
        public SpecimentStatus SpecimenStatus { get; set; }
        public string AttachmentFile { get; set; }
        public DecalcificationType? DecalcificationType { get; set; }
        public SmearType? SmearType { get; set; }
        public bool? IsAgarGel { get; set; }
        public CASESTUDY_STATUS Status { get; set; }
        /// <summary>
        /// Embedded sub-documents; both are null on a new Specimen until they are assigned.
        /// </summary>
        public GrossingData GrossingData { get; set; }
        public CellBlockingData CellBlockData { get; set; }
        [BsonRepresentation(BsonType.ObjectId)]
        public string CassetteSmearingId { get; set; }
        public PathologyTechnique PathologyTechnique { get; set; }
        [BsonRepresentation(BsonType.ObjectId)]
        public List<string> CassetteIds { get; set; } = new List<string>();
        [BsonRepresentation(BsonType.ObjectId)]
        public string PatientId { get; set; }
        [BsonRepresentation(BsonType.ObjectId)]
        public string CaseStudyId { get; set; }
        [BsonRepresentation(BsonType.ObjectId)]
        public string CurrentUserId { get; set; }
        public string CurrentUserFullname { get; set; }
        #endregion

        #region Storage Collection data
        [BsonRepresentation(BsonType.ObjectId)]
        public string StorageCollectionId { get; set; }
        public DateTime? ExpireStorageDate { get; set; }
        #endregion
    }

    /// <summary>
    /// Extra elements in stored data are skipped on read instead of causing an error, so documents
    /// with fields not declared here still load. CellBlockingData does the same.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class GrossingData
    {
        [BsonRepresentation(BsonType.ObjectId)]
        public string UserId { get; set; }
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime? StartingDate { get; set; } // Ngay bat dau thuc hien Grossing
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime? FinishedDate { get; set; } // Ngay hoan thanh Grossing
        public string GrossDescription { get; set; }
        public string GrossDescriptionFile { get; set; }
        /// <summary>
        /// None of these lists is initialized, so they are null on a new GrossingData until they
        /// are assigned.
        /// </summary>
        public List<string> GrossImageFiles { get; set; } // Duong dan file hinh anh
        public List<string> CassetteCodes { get; set; } // Danh sach cac ma duong du phong
        public List<string> ActiveCassetteCodes { get; set; } // Danh sach cac ma duong duoc xet duyet lam tiep
        public List<string> SlowDecalcificationCassetteCodes { get; set; } // Danh sach cac ma duong khu voi cham
        public List<string> FastDecalcificationCassetteCodes { get; set; } // Danh sach cac ma duong khu voi nhanh
        public List<string> CryosectionCassetteCodes { get; set; } // Danh sach cac ma duong cat dong
        public List<string> DecalcificationCassetteCodes { get; set; }
        /// <summary>
        /// Decalcification cassettes confirmed when grossing is confirmed.
        /// </summary>
        public List<string> ConfirmedDecalcificationCassetteCodes { get; set; }
        public bool ChoosingDecalcification { get; set; }
        public bool IsConfirmed { get; set; }
        public bool InStorage { get; set; } = false;
        public string StorageCode { get; set; }
        /// <summary>
        /// byte? limits the box number to 0–255, or null when no box number is set.
        /// </summary>
        public byte? StorageBoxNumber { get; set; }
    }

    [BsonIgnoreExtraElements]
    public class CellBlockingData
    {
        public string CellBlockingDescription { get; set; }
        public string CellBlockingDescriptionFile { get; set; }
        public List<string> CellBlockingImageFiles { get; set; }
    }
}
