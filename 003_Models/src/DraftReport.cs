/*
 * Holds editable report text tied to a report by ReportId, and can copy that text into a new
 * Report.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace Models
{
    public class DraftReport : MongoObject
    {
        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string ReportId { get; set; }
        public string MicrobodyDescribe { get; set; }

        public string Diagnose { get; set; }

        public string Discuss { get; set; }

        public string Recommendation { get; set; }

        public string Consultation { get; set; }
        public bool State { get; set; }

        /// <summary>
        /// Builds a Report with only the five text fields set; ReportId, State and the inherited
        /// fields are not copied.
        /// </summary>
        public Report ConvertToReport()
        {
            return new Report()
            {
                MicrobodyDescribe = MicrobodyDescribe,
                Diagnose = Diagnose,
                Discuss = Discuss,
                Recommendation = Recommendation,
                Consultation = Consultation
            };
        }
    }
}
