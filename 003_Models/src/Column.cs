/*
 * Describes a column by name, description, tooltip and a validity flag.
 */
namespace Models
{
    public class Column : MongoObject
    {
        public string Description { get; set; }
        public string Name { get; set; }
        public string Tooltip { get; set; }
        public bool IsValid { get; set; }
    }
}
