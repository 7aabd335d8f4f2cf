/*
 * Stores a reusable information field with its name, title, source, default field and optional
 * data type.
 */
using Utilities;

namespace Models
{
    public class CommonInfo : MongoObject
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public string Source { get; set; }
        public string Description { get; set; }
        public string DefaultField { get; set; }
        public Constants.DataType? DataType { get; set; }
    }
}
