/*
 * Records one log entry for a case study and patient, with user, log type and text details.
 */
using MongoDB.Bson.Serialization.Attributes;
using Utilities;

namespace Models
{
    public class LogObject : MongoObject
    {
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string CasestudyId { get; set; }
        public string VisitCode { set; get; }
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string PatientId { set; get; }
        public string PatientName { set; get; }
        public string PatientCode { set; get; }
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string UserId { set; get; }
        public string Username { set; get; }
        public Constants.LogType LogType { set; get; }
        public string Info { set; get; }
        public string OtherInfo { set; get; }
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string ReportVersionId { set; get; }
        /// <summary>
        /// RelatedObject is stored as an ObjectId, but SlideId is stored as a plain string.
        /// </summary>
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string RelatedObject { set; get; }
        public string SlideId { set; get; }
    }
}
