using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using System;

namespace Models
{
    public class SharedCasestudy : MongoObject
    {
        /// <summary>
        /// No DateTime kind option, so both times read back as UTC.
        /// </summary>
        public DateTime StartTime { get; set; }
        public DateTime ExpiredTime { get; set; }

        public bool HideInfo { get; set; } //true - không ẩn thông tin

        public int State { get; set; }//true - ca bệnh được mở | false - Đã đóng		

        public string Token { get; set; }

        [BsonRepresentation(BsonType.ObjectId)]
        public string CasestudyId { get; set; }
        [BsonRepresentation(BsonType.ObjectId)]
        public string UserId { get; set; }
    }
}
