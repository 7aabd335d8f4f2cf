/*
 * Carries only an annotation's UUID and has no storage mapping of its own.
 */
namespace Models
{
    public class AnnotationInfo
    {
        public string UUID { get; set; }
    }
}
