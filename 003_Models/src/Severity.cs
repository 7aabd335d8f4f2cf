/*
 * Defines a named severity level over a set of OT ids combined by an Operator, with background
 * colour, text colour and display text.
 */
using Models.Request;
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;
using static Utilities.Constants;

namespace Models
{
    public class Severity
    {
        /// <summary>
        /// Declares its own BsonId, so Id is the document's _id and must be a valid ObjectId
        /// string.
        /// </summary>
        [BsonId]
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]

        public string Id { get; set; }
        public string Name { get; set; }
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public List<string> OTIds { get; set; }
        public Operator Operator { get; set; }
        public string ColorBg { get; set; }
        public string ColorText { get; set; }
        public string Text { get; set; }

        /// <summary>
        /// Copies every field except Id, so updating from a request keeps the document's identity.
        /// OTIds shares the request's list reference.
        /// </summary>
        public void SetData(SeverityRequest severityRequest)
        {
            this.ColorBg = severityRequest.ColorBg;
            this.ColorText = severityRequest.ColorText;
            this.OTIds = severityRequest.OTIds;
            this.Name = severityRequest.Name;
            this.Operator = severityRequest.Operator;
            this.Text = severityRequest.Text;
        }
    }
}
