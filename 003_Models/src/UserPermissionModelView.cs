/*
 * Carries the user-to-role mappings together with the list of roles.
 */
using System.Collections.Generic;

namespace Models
{
    public class UserPermissionModelView
    {
        public List<UserRoleMappingItem> userRole { get; set; }
        public List<Role> roles { get; set; }
    }
}
