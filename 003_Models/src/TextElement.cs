/*
 * A form element that shows a text value with its format style.
 */
namespace Models
{
    public class TextElement : FormElement
    {
        public string Value { get; set; }
        public FormatStyle formatStyle { get; set; }
    }
}
