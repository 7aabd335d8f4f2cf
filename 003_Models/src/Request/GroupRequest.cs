/*
 * Holds inputs for group management: a group's own fields, a link between one user and one group,
 * and lists of role or group ids to assign.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Models.Request
{
    /// <summary>
    /// A group's name and description.
    /// </summary>
    public class GroupRequest
    {
        public string Name { get; set; }
        public string Desc { get; set; }
    }

    public class UserGroupRequest
    {
        /// <summary>
        /// With equal minimum and maximum, a non-null id must be exactly 24 characters; a null id
        /// passes this check.
        /// </summary>
        [StringLength(24, MinimumLength = 24, ErrorMessage = "Id không hợp lệ")]
        public string UserId { get; set; }

        [StringLength(24, MinimumLength = 24, ErrorMessage = "Id không hợp lệ")]
        public string GroupId { get; set; }
    }

    public class GroupRoleRequest
    {
        /// <summary>
        /// Required rejects only a null list, so an empty list still passes.
        /// </summary>
        [Required] public List<string> roleIds { get; set; }
    }

    public class UserGroupsRequest
    {
        [Required] public List<string> GroupIds { get; set; }
    }
}
