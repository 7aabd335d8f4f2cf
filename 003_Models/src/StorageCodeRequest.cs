/*
 * Holds the part of day, the date, a user last name, an Increment number and a status; Date is
 * read back as local time.
 */
using MongoDB.Bson.Serialization.Attributes;
using System;
using static Utilities.Constants;

namespace Models
{
    public class StorageCodeRequest : MongoObject
    {
        public PartOfDay PartOfDay { get; set; }
        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime Date { get; set; }
        public string UserLastName { get; set; }
        public int Increment { get; set; }
        public CodeStatus Status { get; set; }
    }
}
