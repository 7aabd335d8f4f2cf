/*
 * Asks to share a case study for a given Time, with an option to hide information.
 */
using System.ComponentModel.DataAnnotations;

namespace Models.Request
{
    public class SharedCasestudyRequest
    {
        [StringLength(24, MinimumLength = 24, ErrorMessage = "Id không hợp lệ")]
        public string CasestudyId { get; set; }

        public int Time { get; set; }

        public bool HideInfo { get; set; }
    }
}
