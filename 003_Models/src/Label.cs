/*
 * Defines a label with a name, a colour, a priority held as text, and a disable flag.
 */
namespace Models
{
    public class Label : MongoObject
    {
        public string Name { get; set; }
        public string Color { get; set; }
        public string Priority { get; set; }
        public bool Disable { get; set; }
    }
}
