/*
 * Holds the text to encode and the wanted integer width and height.
 */
namespace Models.Request
{
    public class GenDatamatrixRequest
    {
        public string Text { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
