/*
 * Lists, for one group, the roles it holds as pairs of role id and name.
 */
using System.Collections.Generic;

namespace Models
{
    public class GroupRoleMappingItem
    {
        public string GroupId { get; set; }
        public string GroupName { get; set; }
        public List<RoleItem> ListRole { get; set; }
    }
    public class RoleItem
    {
        public string RoleId { get; set; }
        public string RoleName { get; set; }
    }
}
