using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;
using Utilities;

namespace Models
{
    /// <summary>
    /// The column layout one user saved for one grid type.
    /// </summary>
    public class UserGridColumn : MongoObject
    {
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string UserId { get; set; }
        public Constants.GridType Type { get; set; }
        public List<MColumn> Columns { get; set; }
    }
}
