using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;
using Utilities;

namespace Models
{
    /// <summary>
    /// A named set of export columns one user saved for one grid type.
    /// </summary>
    public class UserExportTemplate : MongoObject
    {
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string UserId { get; set; }
        public string Name { get; set; }
        public Constants.GridType Type { get; set; }
        public List<MSimpleColumn> Columns { get; set; }
    }
}
