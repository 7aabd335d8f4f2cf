/*
 * Pairs a string id with a string name, both settable.
 */
namespace Models.ItemView
{
    public class SlideName
    {
        public string Id { get; set; }
        public string Name { get; set; }

        public SlideName()
        {
        }
    }
}
