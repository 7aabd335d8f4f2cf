/*
 * Places a common-info field on a form page, with its text, style and vertical index.
 */
using Utilities;

namespace Models
{
    public class CommonInfoEmbeded : FormElement
    {
        public string Id { get; set; }
        public string Idx { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string DefaultField { get; set; }
        public FormatStyle FormatStyle { get; set; }
        public int YIndex { get; set; }
        public string Source { get; set; }
        public string ReferId { get; set; }
        /// <summary>
        /// Nullable, so a field can leave its data type unset.
        /// </summary>
        public Constants.DataType? DataType { get; set; }
    }
}
