/*
 * Describes a stored form: its name, specimen type, pages and layout fields, plus its creator, and
 * inherits id, dates and soft-delete flag from MongoObject.
 */
#region

using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;
using Utilities;
using static Utilities.Constants;
using static Utilities.Constants.FormType;

#endregion

namespace Models
{
    public class MForm : MongoObject
    {
        public string Name { get; set; }
        public SpecimensType SpecimensType { get; set; }
        public string UnsignName { get; set; }
        public string Priority { get; set; }
        public string Elements { get; set; }
        public string Panels { get; set; }
        /// <summary>
        /// A new form is multilayer unless the caller sets another type.
        /// </summary>
        public FormType FormType { get; set; } = MultilayerForm;

        public List<Request.PageForm> Pages { get; set; }

        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string CreatorId { get; set; }

        public string CreatorName { get; set; }
        public List<string> otIds { get; set; }
    }
}
