/*
 * Names an ordering doctor, which is required, with an optional HisCode and phone number.
 */
using System.ComponentModel.DataAnnotations;

namespace Models.Request
{
    public class OrderDoctorRequest
    {
        [Required]
        public string Name { get; set; }

        public string HisCode { get; set; }

        public string PhoneNo { get; set; }
    }
}
