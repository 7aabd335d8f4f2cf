/*
 * Defines a mark type by name, code and description.
 */
namespace Models
{
    public class MarkType : MongoObject
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string Describe { get; set; }
    }
}
