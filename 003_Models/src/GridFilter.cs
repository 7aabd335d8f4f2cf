/*
 * Defines a grid column and a saved grid filter with up to two filter rules and two sort rules. It
 * also adds a JSON converter so that a filter value read from JSON can be stored as a plain value.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Utilities;

namespace Models
{
    /// <summary>
    /// Adds a width and a sort field to the basic field and header pair.
    /// </summary>
    public class MColumn : MSimpleColumn
    {
        public string Width { get; set; }
        public string SortField { get; set; }
    }
    public class MSimpleColumn
    {
        public string Field { get; set; }
        public string Header { get; set; }
    }
    public class GridFilter : MongoObject
    {
        /// <summary>
        /// Each group id in the list is stored as an ObjectId.
        /// </summary>
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public List<string> GroupIds { get; set; }

        public string GroupName { get; set; }
        public int Priority { get; set; }

        public string Name { get; set; }

        public Constants.RoleType Type { get; set; }

        public RoleFilter RoleFilter1 { get; set; }

        public RoleFilter RoleFilter2 { get; set; }
        public RoleSort RoleSort1 { get; set; }
        public RoleSort RoleSort2 { get; set; }

        public bool Enable { get; set; }
    }

    public class RoleFilter
    {
        public string Field { get; set; }

        public string Key { get; set; }

        /// <summary>
        /// Value can be any JSON type, so it goes through the converter below.
        /// </summary>
        [JsonConverter(typeof(PlainValueConverter))]
        public object Value { get; set; }
    }

    /// <summary>
    /// Reads a JSON value as the plain value the driver can store (string, number, bool, list,
    /// dictionary) rather than a JsonElement, which it refuses to serialize.
    /// </summary>
    public class PlainValueConverter : JsonConverter<object>
    {
        /// <summary>
        /// Reads the JSON value, puts its raw text into a one-key BSON document, then maps that
        /// BSON value back to an ordinary .NET value.
        /// </summary>
        public override object Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            using var document = JsonDocument.ParseValue(ref reader);
            // Wrapping the text under key "v" lets any value be parsed this way, even a bare
            // number, string or array, since BsonDocument.Parse accepts only a document.
            return BsonTypeMapper.MapToDotNetValue(BsonDocument.Parse("{\"v\":" + document.RootElement.GetRawText() + "}")["v"]);
        }

        /// <summary>
        /// Writes the value by its runtime type, so a dictionary or list keeps its own shape
        /// instead of an empty object.
        /// </summary>
        public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options)
        {
            JsonSerializer.Serialize(writer, value, value.GetType(), options);
        }
    }
    public class RoleSort
    {
        public string Field { get; set; }

        public string Value { get; set; }
    }
}
