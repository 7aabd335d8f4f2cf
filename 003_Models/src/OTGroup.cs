/*
 * A named, coded group of observation types, flagged as single- or multi-choice.
 */
namespace Models
{
    public class OTGroup : MongoObject
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public bool SingleOrMultichoice { get; set; }
        public string Description { get; set; }
    }
}
