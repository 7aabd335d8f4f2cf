/*
 * Has the same group fields as ResponseGroup, plus a Checked flag.
 */
namespace Models
{
    public class ResponseGroupByRole
    {
        public int Idx { get; set; }
        public string GroupId { get; set; }
        public string Name { get; set; }
        public string Desc { get; set; }
        public bool Checked { get; set; }
    }
}
