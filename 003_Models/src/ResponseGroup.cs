/*
 * Carries a group's index, id, name and description.
 */
namespace Models
{
    public class ResponseGroup
    {
        public int Idx { get; set; }
        public string GroupId { get; set; }
        public string Name { get; set; }
        public string Desc { get; set; }
    }
}
