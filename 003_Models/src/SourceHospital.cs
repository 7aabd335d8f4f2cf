/*
 * Stores a source hospital's name, address and phone number.
 */
namespace Models
{
    public class SourceHospital : MongoObject
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public string PhoneNo { get; set; }
    }
}
