/*
 * Stores a boolean report setting for one user, keyed by UserId.
 */
using MongoDB.Bson.Serialization.Attributes;

namespace Models
{
    public class ReportConfig : MongoObject
    {
        /// <summary>
        /// Sets UserId from the argument and starts Config as true.
        /// </summary>
        public ReportConfig(string UserId)
        {
            this.UserId = UserId;
            this.Config = true;
        }

        public ReportConfig(string UserId, bool state)
        {
            this.UserId = UserId;
            this.Config = true;
        }

        public string UserId { get; set; }

        public bool Config { get; set; }
    }
}
