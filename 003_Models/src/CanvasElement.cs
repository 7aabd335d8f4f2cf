/*
 * Extends the image element with a string Id of its own.
 */
namespace Models
{
    public class CanvasElement : ImageElement
    {

        public string Id { get; set; }
    }
}
