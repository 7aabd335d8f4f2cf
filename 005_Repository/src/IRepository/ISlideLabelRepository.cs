/*
 * Slide labels fetched by slide or slides, optionally narrowed to one user.
 */
using Models;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface ISlideLabelRepository: IRepository<SlideLabel>
    {
        /// <summary>
        /// With both a slide and a user given, the result is a single label rather than a list.
        /// </summary>
        SlideLabel GetBySlideAndUserId(string slideId, string userId);
        List<SlideLabel> GetBySlideIdsAndUserId(List<string> slideIds, string userId);
        List<SlideLabel> GetBySlideId(string slideId);
        List<SlideLabel> GetBySlideIds(List<string> slideIds);
    }
}
