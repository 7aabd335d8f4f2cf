using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using System.Collections.Generic;

namespace Models
{
    /// <summary>
    /// Links a pap smear template to an OT group and the OT values chosen for it.
    /// </summary>
    public class PapSmearOTGroup:MongoObject
    {
        [BsonRepresentation(BsonType.ObjectId)]
        public string PapSmearTemplateId { get; set; }
        [BsonRepresentation(BsonType.ObjectId)]
        public string OTGroupId { get; set; } //Bỏ follow theo yêu cầu. liên quan đến hàm OrderBy
        public List<OTTemplateValue> OTValues { get; set; }
    }
}
