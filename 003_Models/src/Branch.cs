/*
 * Stored named entry that starts enabled unless IsEnabled is set to false.
 */
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class Branch : MongoObject
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsEnabled { get; set; } = true;
    }
}
