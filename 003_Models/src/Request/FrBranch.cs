/*
 * Declares branch input, where only Name is required and must be non-blank, and a user-to-branch
 * link whose two ids, when given, must be exactly 24 characters.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using System.ComponentModel.DataAnnotations;

namespace Models.Request
{
    public class BranchRequest
    {
        [Required]
        public string Name { get; set; }
        public string Description { get; set; }
    }
    public class UserBranchRequest
    {
        [StringLength(24, MinimumLength = 24, ErrorMessage = "Id không hợp lệ")]
        public string UserId { get; set; }
        [StringLength(24, MinimumLength = 24, ErrorMessage = "Id không hợp lệ")]
        public string BranchId { get; set; }
    }
}
