/*
 * Holds user setting inputs: layout, theme and branch id; a column's description, name, tooltip
 * and validity; valid and invalid column sets; and key image size constraints. UserSettingRequest
 * has no members.
 */
using System.ComponentModel.DataAnnotations;

namespace Models.Request
{
    public class UserSettingRequest
    {
    };

    public class RequestUpdateSettings
    {
        public int Layout { get; set; }
        public int ThemeType { get; set; }

        /// <summary>
        /// A null BranchId passes; a given one must be exactly 24 characters.
        /// </summary>
        [StringLength(24, MinimumLength = 24, ErrorMessage = "Id không hợp lệ")]
        public string BranchId { get; set; }
    }

    public class RequestColumn
    {
        public string Id { get; set; }
        public string description { get; set; }
        public string name { get; set; }
        public string tooltip { get; set; }

        public bool isValid { get; set; }
    }

    public class UpdateCustomCoulum
    {
        /// <summary>
        /// Both column sets arrive as single strings, not as lists.
        /// </summary>
        public string validColumns { get; set; }
        public string inValidColumns { get; set; }
    }

    public class RequestKeyImageSettings
    {
        /// <summary>
        /// The width and height below sit alongside this flag and are plain ints with no range
        /// check.
        /// </summary>
        public bool useConstraint { get; set; }
        public int constraintWidth { get; set; }
        public int constraintHeight { get; set; }
    }
}
