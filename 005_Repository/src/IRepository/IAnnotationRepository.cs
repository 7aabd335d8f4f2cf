using System.Collections.Generic;
using Models;
using Models.Request;

namespace Repository.IRepository
{
    /// <summary>
    /// Annotation queries by case study and slide, with optional type or keyword, boundary lookups
    /// that return AnnotationInfo, a per-slide count and bulk replace, and MaxY migration over
    /// everything, an index range, or one slide.
    /// </summary>
    public interface IAnnotationRepository : IRepository<Annotation>
    {
        List<Annotation> GetByCaseStudy(string caseStudyId);

        List<Annotation> GetBySlide(string slideId);

        List<Annotation> GetBySlideAndType(string slideId, string type);

        int CountGetBySlide(string slideId);

        List<Annotation> GetBySlide(string slideId, string keyword);

        List<AnnotationInfo> GetBySlideAndBoundary(string slideId, AnnotationBoundaryRequest annatationBoundary);

        int UpdateBySlide(string slideId, List<Annotation> listAnnotation);

        List<Annotation> GetNullBound();

        void MigrateMaxY();
        void MigrateMaxYRange(int start, int end);
        void MigrateMaxYBySlideId(string slideId);

    }
}
