using System.Collections.Generic;
using Models.ItemView;
using MongoDB.Bson.Serialization.Attributes;

namespace Models
{
    /// <summary>
    /// The columns one user chose to show, valid ones first.
    /// </summary>
    public class UserCustomColumn : MongoObject
    {
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string UserId { get; set; }
        public List<ColumnItem> Columns { get; set; }
    }
}
