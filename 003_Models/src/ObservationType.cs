/*
 * Defines what can be observed: its data type, codes in one or more coding systems, numeric range,
 * unit, choice list and group. SetValue copies the editable part from a request, and small helper
 * classes hold ranges, external codes and choice entries.
 */
#region

using Models.Request;
using MongoDB.Bson.Serialization.Attributes;
using System.Collections.Generic;
using Utilities;
using static Utilities.Constants;

#endregion

namespace Models
{
    public class ObservationType : MongoObject
    {
        public DataType DataType { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string CodeOT { get; set; }
        /// <summary>
        /// Bảng LOINC hay SNOMED..
        /// </summary>
        public string CodeSystemName { get; set; }

        /// <summary>
        /// Nullable, so either bound may be absent.
        /// </summary>
        public decimal? MinValue { get; set; }
        public decimal? MaxValue { get; set; }
        public string Unit { get; set; }
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string CreatorId { get; set; }

        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string OTGroupId { get; set; }
        public string OTGroupName { get; set; }
        public string CreatorName { get; set; }
        /// <summary>
        /// Choice entries, each an id and display text.
        /// </summary>
        public List<ControlSource> DataSource { get; set; }

        public List<CodeOtherSystem> ListCodeOtherSystem { get; set; }
        public string ReferenceSystem { get; set; }
        public bool IsDisabled { get; set; }
        public bool IsOTGroup { get; set; }
        
        /// <summary>
        /// Copies only the editable fields; creator, group, ReferenceSystem and IsOTGroup keep
        /// their current values, and null lists in the request replace existing ones.
        /// </summary>
        public void SetValue(ObservationTypeRequest request)
        {
            Name = request.Name;
            Description = request.Description;
            CodeOT = request.CodeOT;
            CodeSystemName = request.CodeSystemName;
            MinValue = request.MinValue;
            MaxValue = request.MaxValue;
            DataType = request.DataType;
            Unit = request.Unit;
            DataSource = request.DataSource;
            ListCodeOtherSystem = request.ListCodeOtherSystem;
            IsDisabled = request.IsDisabled;
        }
    }

    public class ExtraRange
    {
        public decimal? MinValue { get; set; }
        public decimal? MaxValue { get; set; }
    }

    public class CodeOtherSystem
    {
        public string OtherSystem { get; set; }
        public string Code { get; set; }
    }

    /// <summary>
    /// Its Id is a plain string, not stored as an ObjectId, unlike MongoObject ids.
    /// </summary>
    public class ControlSource
    {
        public string Id { get; set; }
        public string Text { get; set; }
    }
}
