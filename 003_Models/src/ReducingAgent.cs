/*
 * A stored reducing agent with a name, a code, a description and a disabled flag.
 */
namespace Models
{
    public class ReducingAgent : MongoObject
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public bool IsDisabled { get; set; }
        public string Describe { get; set; }
    }
}
