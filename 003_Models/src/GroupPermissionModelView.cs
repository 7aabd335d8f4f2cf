/*
 * Carries the group-to-role mappings together with the list of roles.
 */
using System.Collections.Generic;

namespace Models
{
    public class GroupPermissionModelView
    {
        public List<GroupRoleMappingItem> groupRole { get; set; }

        public List<Role> roles { get; set; }
    }
}
