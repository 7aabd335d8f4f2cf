/*
 * Base for elements placed on a form page, giving view id, position, size, page id and page index.
 */
namespace Models
{
    public class FormElement
    {
        public string ViewId { get; set; }
        // position
        public float Left { get; set; }
        public float Top { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }

        public string PageId { get; set; }
        public int PageIndex { get; set; }
    }
}
