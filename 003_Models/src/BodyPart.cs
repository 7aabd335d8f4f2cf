/*
 * Stored code-and-name entry with a description and a disable flag.
 */
namespace Models
{
    public class BodyPart : MongoObject
    {
        public string Code { get; set; }
        public string Name { get; set; }

        public bool Disable { get; set; }

        public string Description { get; set; }
    }
}
