/*
 * Groups text formatting options: alignment, colours, display, font, size, and bold, italic and
 * underline flags.
 */
namespace Models
{
    public class FormatStyle
    {
        public string align { get; set; }
        public string bgColor { get; set; }
        public string color { get; set; }
        public string display { get; set; }
        public string font { get; set; }
        public int fontSize { get; set; }
        public bool isBold { get; set; }
        public bool isItalic { get; set; }
        public bool isUnderline { get; set; }
    }
}
