/*
 * A form element that shows an image, given by name and URL.
 */
namespace Models
{
    public class ImageElement : FormElement
    {

        public string Name { get; set; }
        public string Url { get; set; }
    }
}
