/*
 * Base record for every stored model here; it supplies the Mongo id, keeps unknown document
 * fields, tracks created and modified times and a soft-delete flag, and defines equality by id.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Text.Json.Serialization;

namespace Models
{
    public class MongoObject
    {
        [BsonId]
        [BsonRepresentation(BsonType.ObjectId)]
        public string Id { get; set; }

        /// <summary>
        /// Document fields that match no property are kept here, so they survive a read-then-write;
        /// they are left out of JSON.
        /// </summary>
        [BsonExtraElements]
        [JsonIgnore]
        public BsonDocument ExtraElements { set; get; }

        /// <summary>
        /// Set when the object is constructed; a loaded record replaces it with the stored value.
        /// </summary>
        private DateTime _createdDate = DateTime.Now;

        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime CreatedDate
        {
            get
            {
                return _createdDate;
            }
            set
            {
                _createdDate = value;
            }
        }

        private DateTime _modifiedDate = DateTime.MinValue;

        [BsonDateTimeOptions(Kind = DateTimeKind.Local)]
        public DateTime ModifiedDate
        {
            get
            {
                // An unset modified date reads as the created date, so a record created at 10:00
                // and never edited returns 10:00.
                return _modifiedDate == DateTime.MinValue ? CreatedDate : _modifiedDate;
            }
            set
            {
                _modifiedDate = value;
            }
        }

        public bool IsDeleted { get; set; } = false;

        /// <summary>
        /// Equality and hashing use only the id, so two copies of one record match; a record that
        /// has no id yet matches only itself.
        /// </summary>
        public override bool Equals(object obj)
        {
            MongoObject o = obj as MongoObject;
            return o != null && (Id?.Equals(o.Id) ?? ReferenceEquals(this, o));
        }

        public override int GetHashCode()
        {
            return Id?.GetHashCode() ?? base.GetHashCode();
        }

        /// <summary>
        /// Returns a fresh id without assigning it; SetNewId is the one that writes Id.
        /// </summary>
        public string GenerateId()
        {
            return ObjectId.GenerateNewId().ToString();
        }

        public void SetNewId()
        {
            Id = ObjectId.GenerateNewId().ToString();
        }
    }
}
