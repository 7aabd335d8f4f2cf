using System.Collections.Generic;

namespace Models
{
    /// <summary>
    /// A user of the system; the account itself lives in the account directory, the Id is the one
    /// it gave.
    /// </summary>
    public class User : MongoObject
    {
        public string Username { get; set; }
        public string FullName { get; set; }
        /// <summary>
        /// Full name without Vietnamese marks, for searching.
        /// </summary>
        public string UnsignFullName { get; set; }
        public string FirstName { get; set; }
        public string Code { get; set; }
        public string HisCode { get; set; }
        public string Email { get; set; }
        public string PhoneNo { get; set; }
        public bool Disable { get; set; }
        public List<string> Roles { get; set; }
        public List<string> Branchs { get; set; }

        public string GetFullName()
        {
            return FullName ?? Username;
        }
    }
}
