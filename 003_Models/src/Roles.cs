/*
 * Marks whether one role, given by id, is active.
 */
namespace Models
{
    public class Roles
    {
        public string roleId { get; set; }
        public bool active { get; set; }
    }
}
