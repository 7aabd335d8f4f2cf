/*
 * Stores a diagnosis code entry with its name, description and a disabled flag.
 */
namespace Models
{
    public class ICD10 : MongoObject
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public bool IsDisabled { get; set; }
        public string Describe { get; set; }
    }
}
