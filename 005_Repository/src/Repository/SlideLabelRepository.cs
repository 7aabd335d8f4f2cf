/*
 * Looks up SlideLabel documents by slide id or a list of slide ids, optionally narrowed to one
 * user; each method is a single filtered query through GetQueryable.
 */
using System.Collections.Generic;
using System.Linq;
using Models;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using Repository.IRepository;

namespace Repository.Repository
{
    /// <summary>
    /// Slide labels, one per slide and user.
    /// </summary>
    public class SlideLabelRepository : GenericRepository<SlideLabel>, ISlideLabelRepository
    {
        public SlideLabelRepository(IDatabaseContext context) : base(context)
        {
        }

        public SlideLabel GetBySlideAndUserId(string slideId, string userId)
        {
            // Gives the first match or null; with no ordering here, which label comes back when
            // several share a slide and user is not fixed.
            return GetQueryable().FirstOrDefault(t => t.SlideId == slideId && t.UserId == userId);
        }

        public List<SlideLabel> GetBySlideIdsAndUserId(List<string> slideIds, string userId)
        {
            return GetQueryable().Where(t => slideIds.Contains(t.SlideId) && t.UserId == userId).ToList();
        }

        public List<SlideLabel> GetBySlideId(string slideId)
        {
            return GetQueryable().Where(t => t.SlideId == slideId).ToList();
        }

        public List<SlideLabel> GetBySlideIds(List<string> slideIds)
        {
            return GetQueryable().Where(t => slideIds.Contains(t.SlideId)).ToList();
        }
    }
}
