/*
 * Stored model of a tissue cassette that references its specimen, patient, batch, study and slides
 * by ObjectId. It nests one record each for sectioning, smearing, cryosectioning, embedding and
 * decalcification, and these stay null on a cassette until assigned. Each nested class skips
 * unknown stored fields on read. Each one starts with empty code lists or a NOT_YET status, so a
 * freshly created step record can be filled without null checks on those members.
 */
using MongoDB.Bson;
using System;
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;
using static Utilities.Constants;

namespace Models
{
	public class Cassette : MongoObject
	{
		public string Code { get; set; }
		[BsonRepresentation(BsonType.ObjectId)]
		public List<string> CassetteSlideIds { get; set; } = new List<string>();

		[BsonRepresentation(BsonType.ObjectId)]
		public string SpecimenId { get; set; }
		public CASESTUDY_STATUS Status { get; set; }
		[BsonRepresentation(BsonType.ObjectId)]
		public string PatientId { get; set; }

		[BsonRepresentation(BsonType.ObjectId)]
		public List<string> BiomarkerOrderIds { get; set; } = new List<string>();

		[BsonRepresentation(BsonType.ObjectId)]
		public string CassetteBatchId { get; set; }
		public string CassetteBatchCode { get; set; }

		public bool IsMissEmbed { get; set; } = false;

		public SectioningData SectioningData { get; set; }
		public SmearingData SmearingData { get; set; }
		public CryosectioningData CryosectioningData { get; set; }
		public EmbeddingData EmbeddingData { get; set; }
		public DecalcificationData DecalcificationData { get; set; }

		public bool IsFrozenSection { get; set; }
		[BsonRepresentation(BsonType.ObjectId)]
		public string FreezeSessionId { get; set; }

		[BsonRepresentation(BsonType.ObjectId)]
		public string CurrentUserId { get; set; }
		public string CurrentUserFullname { get; set; }
		[BsonRepresentation(BsonType.ObjectId)]
		public string StudyId { get; set; }
		public PathologyTechnique PathologyTechnique { get; set; }
		[BsonRepresentation(BsonType.ObjectId)]
		public string StorageCollectionId { get; set; }
		public string PatientName { get; set; }
		[BsonRepresentation(BsonType.ObjectId)]
		public string OrderTypeId { get; set; }
		public string OrderTypeName { get; set; }
		[BsonDateTimeOptions(Kind = DateTimeKind.Local)]
		public DateTime? SpecimenExpectedDate { get; set; }

		/// <summary>
		/// Has no local-time option, so unlike SpecimenExpectedDate it is read back as UTC.
		/// </summary>
		public DateTime? ExpireStorageDate { get; set; }
	}


	[BsonIgnoreExtraElements]
	public class SectioningData
	{
		/// <summary>
		/// Both code lists start empty and are independent; nothing in this class keeps the active
		/// list a subset of the full one.
		/// </summary>
		public List<string> CassetteSlideCodes { get; set; } = new List<string>();
		public List<string> ActiveCassetteSlideCodes { get; set; } = new List<string>();
		[BsonRepresentation(BsonType.ObjectId)]
		public string UserId { get; set; }
	}
	[BsonIgnoreExtraElements]
	public class SmearingData
	{
		public List<string> CassetteSlideCodes { get; set; } = new List<string>();
		public List<string> ActiveCassetteSlideCodes { get; set; } = new List<string>();
	}
	[BsonIgnoreExtraElements]
	public class CryosectioningData
	{
		public List<string> CassetteSlideCodes { get; set; } = new List<string>();
		public List<string> ActiveCassetteSlideCodes { get; set; } = new List<string>();
		[BsonRepresentation(BsonType.ObjectId)]
		public string UserId { get; set; }
	}
	[BsonIgnoreExtraElements]
	public class DecalcificationData
	{
		public BoneType BoneType { get; set; }
		public int ExpectedTime { get; set; }
		public int CountTimePass { get; set; }
		[BsonDateTimeOptions(Kind = DateTimeKind.Local)]
		public DateTime? StartTime { get; set; }

		[BsonRepresentation(BsonType.ObjectId)]
		public string UserId { get; set; } 
		[BsonRepresentation(BsonType.ObjectId)]
		public string ReducingAgentId { get; set; }
		/// <summary>
		/// A new decalcification record starts as NOT_YET until its status is changed.
		/// </summary>
		public SESSION_STATUS Status { get; set; } = SESSION_STATUS.NOT_YET;
	}
	[BsonIgnoreExtraElements]
	public class EmbeddingData
	{
		public int CountDownSecond { get; set; }
		public int CountTimePass { get; set; }

		[BsonRepresentation(BsonType.ObjectId)]
		public string UserId { get; set; }
		public SESSION_STATUS Status { get; set; } = SESSION_STATUS.NOT_YET;
		[BsonDateTimeOptions(Kind = DateTimeKind.Local)]
		public DateTime StartTime { get; set; } = DateTime.Now;
	}
}
