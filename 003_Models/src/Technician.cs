namespace Models
{
    /// <summary>
    /// A laboratory technician, with the code the HIS knows them by.
    /// </summary>
    public class Technician : MongoObject
    {
        public string Name { get; set; }
        public string PhoneNo { get; set; }
        public string HisCode { get; set; }
    }
}
