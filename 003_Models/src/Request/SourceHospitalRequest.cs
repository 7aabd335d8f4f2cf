/*
 * Holds a source hospital's name, address and phone number, none of them validated.
 */
namespace Models.Request
{
    public class SourceHospitalRequest
    {
        public string Name { get; set; }

        public string Address { get; set; }

        public string PhoneNo { get; set; }
    }
}
