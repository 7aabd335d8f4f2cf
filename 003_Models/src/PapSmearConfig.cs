/*
 * Configuration for Pap smear entry: text fields, group settings, body parts, severities and cell
 * types, with UseGroup as a switch.
 */
#region

using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;
using Utilities;
using static Utilities.Constants;

#endregion

namespace Models
{
    public class PapSmearConfig : MongoObject
    {
        /// <summary>
        /// Unlike the other lists, this one is null until assigned.
        /// </summary>
        public List<TextField> TextFields { get; set; }
        public List<OTGroupConfig> OTGroupConfigs { get; set; } = new List<OTGroupConfig>();

        /// <summary>
        /// Each entry is stored as an ObjectId.
        /// </summary>
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public List<string> BodyPartIds { get; set; } = new List<string>();

        public List<Severity> Severities { get; set; } = new List<Severity>();

        public List<Request.CellType> CellTypes { get; set; } = new List<Request.CellType>();
        
        public bool UseGroup { get; set; }
    }
}
