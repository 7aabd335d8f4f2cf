/*
 * Stored ordering doctor with a name, phone number and a code named HisCode.
 */
using Models;
using MongoDB.Bson.Serialization.Attributes;
using static Utilities.Constants;

namespace Models
{
    public class OrderDoctor : MongoObject
    {
        public string Name { get; set; }
        public string HisCode { get; set; }
        public string PhoneNo { get; set; }
    }
}
