/*
 * One recorded value of an observation type for a patient and case study, with a slot per value
 * kind; SetValue fills those slots from a form request.
 */
#region

using Models.Request;
using System;
using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;

#endregion

namespace Models
{
    public class Observation : MongoObject
    {
        /// <summary>
        /// Links to the ObservationType this value answers; it is stored as an ObjectId, so it must
        /// be a valid ObjectId string.
        /// </summary>
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string OTId { get; set; }

        public string ValueString { get; set; }
        public bool? ValueBoolean { get; set; }
        public float? ValueNumber { get; set; }
        public DateTime? ValueTime { get; set; }
        public DateTime? ValueDateTime { get; set; }
        public List<string> ValueSelections { get; set; }

        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string PatientId { get; set; }

        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string CreatorId { get; set; }

        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string CasestudyId { get; set; }

        /// <summary>
        /// Overwrites all six value slots, so a null in the request clears the stored value; ids
        /// and links are left untouched.
        /// </summary>
        public void SetValue(ObservationFormRequest request)
        {
            ValueBoolean = request.ValueBoolean;
            ValueDateTime = request.ValueDateTime;
            ValueNumber = request.ValueNumber;
            ValueSelections = request.ValueSelections;
            ValueString = request.ValueString;
            ValueTime = request.ValueTime;
        }
    }
}
