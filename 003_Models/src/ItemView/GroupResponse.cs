/*
 * Shapes a group for output, copying its id, name and description from a stored group.
 */
using System.Collections.Generic;

namespace Models.ItemView
{
    /// <summary>
    /// A group with the names of its roles.
    /// </summary>
    public class GroupResponse
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Desc { get; set; }
        public List<string> Roles { get; set; }

        public GroupResponse()
        {
        }

        /// <summary>
        /// Roles is not filled here and stays null unless it is assigned afterward.
        /// </summary>
        public GroupResponse(Group group)
        {
            Id = group.Id;
            Name = group.Name;
            Desc = group.Desc;
        }
    }
}
