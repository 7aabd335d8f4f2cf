/*
 * Defines a saved grid filter: a name, a role type, up to two filters and two sorts, group ids, a
 * priority and an enable flag.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using static Utilities.Constants;

namespace Models.Request
{
    public class GridFilterRequest
    {
        public List<string> GroupIds { get; set; }
        public int Priority { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public RoleType Type { get; set; }

        [Required]
        public RoleFilter RoleFilter1 { get; set; }

        /// <summary>
        /// The second filter and the second sort carry no Required attribute and may stay null.
        /// </summary>
        public RoleFilter RoleFilter2 { get; set; }

        [Required]
        public RoleSort RoleSort1 { get; set; }

        public RoleSort RoleSort2 { get; set; }

        public bool Enable { get; set; }
    }
}
