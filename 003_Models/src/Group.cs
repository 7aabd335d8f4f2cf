/*
 * Names a group and gives it a description.
 */
namespace Models
{
    public class Group : MongoObject
    {
        public string Name { get; set; }
        public string Desc { get; set; }
    }
}
