/*
 * Holds one OT group setting (OT id, direction, cell type) kept inside a larger BSON document.
 * SetData overwrites all three fields from an OTGroupConfigRequest, and OTId is stored as an
 * ObjectId.
 */
using Utilities;
using Models.Request;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;

namespace Models
{
    public class OTGroupConfig
    {
        [BsonRepresentation(BsonType.ObjectId)]
        public string OTId { get; set; }
        public string Direction { get; set; }
        public string CellType { get; set; }

        public void SetData(OTGroupConfigRequest oTGroupConfigRequest)
        {
            this.OTId = oTGroupConfigRequest.OTId;
            this.Direction = oTGroupConfigRequest.Direction;
            this.CellType = oTGroupConfigRequest.CellType;
        }
    }
}
