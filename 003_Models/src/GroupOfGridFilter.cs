/*
 * Names a group of grid filters and gives it a description.
 */
namespace Models
{
    public class GroupOfGridFilter : MongoObject
    {
        public string Name { get; set; }
        public string Desc { get; set; }
    }
}
