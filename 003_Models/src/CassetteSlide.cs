/*
 * Stored models for slides linked to cassettes and for the trays that group them. A slide
 * references its cassette, patient, specimen, biomarker and tray by ObjectId. A timeline entry
 * records a stage, node type and person in charge against one object id. The two tray classes hold
 * embedded lists of slides or cases, each starting empty.
 */
using MongoDB.Bson;
using System;
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;
using static Utilities.Constants;

namespace Models
{
	public class CassetteSlide : MongoObject
	{
		public string Code { get; set; }

		[BsonRepresentation(BsonType.ObjectId)]
		public string CassetteId { get; set; }

		[BsonRepresentation(BsonType.ObjectId)]
		public string PatientId { get; set; }

		[BsonRepresentation(BsonType.ObjectId)]
		public string SpecimenId { get; set; }

		public CASESTUDY_STATUS Status { get; set; }

		[BsonRepresentation(BsonType.ObjectId)]
		public string MarkTypeId { get; set; }

		[BsonRepresentation(BsonType.ObjectId)]
		public string BiomarkerId { get; set; }
		public PathologyTechnique PathologyTechnique { get; set; }

		[BsonRepresentation(BsonType.ObjectId)]
		public string CurrentUserId { get; set; }
		public string CurrentUserFullname { get; set; }

		[BsonRepresentation(BsonType.ObjectId)]
		public string TrayId { get; set; }
		/// <summary>
		/// Nullable but initialised to false, so a new slide reads as not matched; it is null only
		/// if set or stored that way.
		/// </summary>
		public bool? IsMatchTray { get; set; } = false;

		[BsonRepresentation(BsonType.ObjectId)]
		public string StudyId { get; set; }

		[BsonRepresentation(BsonType.ObjectId)]
		public string StorageCollectionId { get; set; }

		/// <summary>
		/// Has no local-time option, so it comes back as UTC, unlike dates stored with Kind Local.
		/// </summary>
		public DateTime? ExpireStorageDate { get; set; }
	}

	public class CassetteSlideTimeline : MongoObject
	{
		[BsonRepresentation(BsonType.ObjectId)]
		public string ObjectId { get; set; }

		[BsonRepresentation(BsonType.ObjectId)]
		public string PersonInChargeId { get; set; }
		public string PersonInChargeName { get; set; }
		public TimeNodeType TimeNodeType { get; set; }
		public PATHOLOGY_STAGE PathologyStage { get; set; }

	}


	public class CassetteSlideWaitTray: MongoObject
	{
		public PathologyTechnique pathologyTechnique { get; set; }
		public List<CaseStudyOnWaitTray> caseStudiesOnWaitTray { get; set; } = new List<CaseStudyOnWaitTray>();
	}
	public class CaseStudyOnWaitTray
	{
		[BsonRepresentation(BsonType.ObjectId)]
		public string Id { get; set; }
		public string OBRCode { get; set; }
	}

	public class CassetteSlideTray: MongoObject
	{
		public PathologyTechnique PathologyTechnique { get; set; }
		public List<CassetteSlideOnTray> CassetteSlidesOnTray { get; set; } = new List<CassetteSlideOnTray>();
		public TRAY_STATUS Status { get; set; }

		[BsonDateTimeOptions(Kind = DateTimeKind.Local)]
		public DateTime? CompletedSendOutDate { get; set; }

		/// <summary>
		/// Tray numbering starts at 1 for a new tray.
		/// </summary>
		public int NumOrder { get; set; } = 1;
		[BsonRepresentation(BsonType.ObjectId)]
		public string DoctorReadId { get; set; }
		[BsonRepresentation(BsonType.ObjectId)]
		public string CaseStudyId { get; set; }
	}
}
