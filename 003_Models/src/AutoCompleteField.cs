/*
 * Stored definition of a named field with a title, description and default value. All its members
 * are plain strings with no conversion or checks.
 */
using System;
using System.ComponentModel.DataAnnotations;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Utilities;
using static Utilities.Constants;

namespace Models
{
    public class AutoCompleteField : MongoObject
    {
        public String Idx { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string DefaultField { get; set; }
    }
}
