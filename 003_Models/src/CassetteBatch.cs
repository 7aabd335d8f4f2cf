/*
 * Stored model of a numbered group of cassettes that lists their ids and nests an embedding start
 * time and a tissue-processing session. TissueProcessingData points back to its batch by both id
 * and code, and it tracks a countdown session that starts as NOT_YET.
 */
using MongoDB.Bson;
using System;
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;
using static Utilities.Constants;

namespace Models
{

	public class CassetteBatch : MongoObject
	{
		public string Code { get; set; }
		public int NumOrder { get; set; }
		public CassetteBatchEmbedData CassetteBatchEmbedData { get; set; }
		[BsonRepresentation(BsonType.ObjectId)]
		public List<string> CassettesIds { get; set; } = new List<string>();
		public PathologyTechnique PathologyTechnique { get; set; }
		public TissueProcessingData TissueProcessingData { get; set; }
		public bool IsPrintedLabel { get; set; }
	}

	public class CassetteBatchEmbedData
	{
		[BsonDateTimeOptions(Kind = DateTimeKind.Local)]
		public DateTime StartTime { get; set; }
	}

	public class TissueProcessingData : MongoObject
	{
		public SESSION_STATUS Status { get; set; } = SESSION_STATUS.NOT_YET;
		[BsonRepresentation(BsonType.ObjectId)]
		public string CassetteBatchId { get; set; }
		public string CassetteBatchCode { get; set; }
		public int Mode { get; set; }
		public int CountDownSecond { get; set; }
		public int CountTimePass { get; set; }
		[BsonDateTimeOptions(Kind = DateTimeKind.Local)]
		public DateTime StartTime { get; set; }
		[BsonRepresentation(BsonType.ObjectId)]
		public string UserId { get; set; }
	}
}
