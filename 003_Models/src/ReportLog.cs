/*
 * Records one action taken on a report: the user name, a text describing the action, and the id of
 * the related ReportVersion. Both ids are stored as ObjectId. Time is kept as a plain string, not
 * as a date.
 */
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;

namespace Models
{
    public class ReportLog : MongoObject
    {
        [BsonRepresentation(BsonType.ObjectId)]
        public string ReportId { get; set; }
        public string Username { get; set; }
        public string Info { get; set; } //các thông tin về action đang thực hiện
        [BsonRepresentation(BsonType.ObjectId)]
        public string ReportVersionId { get; set; }
        public string Time { get; set; }
    }
}
