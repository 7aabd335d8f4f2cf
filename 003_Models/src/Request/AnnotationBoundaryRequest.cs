/*
 * Carries a rectangle as minimum and maximum X and Y coordinates, all doubles.
 */
namespace Models.Request
{
    public class AnnotationBoundaryRequest
    {
        public double MaxX { get; set; }
        public double MaxY { get; set; }
        public double MinX { get; set; }
        public double MinY { get; set; }
    }
}
