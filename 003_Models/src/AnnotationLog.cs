/*
 * Stored log record tying a user, a visit code and a logged action to an annotation and a slide.
 * The user and annotation references are kept as ObjectIds, while SlideId is written as a plain
 * string.
 */
using System.ComponentModel.DataAnnotations;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Utilities;
using static Utilities.Constants;

namespace Models
{
    public class AnnotationLog : MongoObject
    {
        [BsonRepresentation(BsonType.ObjectId)]
        public string UserId { get; set; }
        public string VisitCode { get; set; }
        /// <summary>
        /// LogType is stored as its number, as in LogObject.
        /// </summary>
        [BsonRepresentation(BsonType.Int32)]
        public LogType LogType { get; set; }
        public string Info { get; set; }
        public string OtherInfo { get; set; }
        [BsonRepresentation(BsonType.ObjectId)]
        public string AnnotationId { get; set; }
        public string SlideId { get; set; }
    }
}
