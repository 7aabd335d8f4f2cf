/*
 * Finds freeze sessions by study, by cassette, by slide or by whether they are still open.
 * Cassette and slide lookups match sessions whose CassetteIds list holds the cassette; the slide
 * lookup first reads the slide from the CassetteSlides collection to learn which cassette it
 * belongs to.
 */
using Models;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using Repository.IRepository;
using System.Collections.Generic;
using System.Linq;

namespace Repository.Repository
{
    public class FreezeSessionRepository : GenericRepository<FreezeSession>, IFreezeSessionRepository
    {
        private readonly IDatabaseContext _context;
        public FreezeSessionRepository(IDatabaseContext context) : base(context)
        {
            _context = context;
        }

        public List<FreezeSession> GetByStudyId(string studyId)
        {
            return GetQueryable().Where(en => en.StudyId == studyId).ToList();
        }

        public List<FreezeSession> GetByCassetteId(string cassetteId)
        {
            // Returns every session listing the cassette, not just one.
            return GetQueryable().Where(en => en.CassetteIds.Contains(cassetteId)).ToList();
        }

        /// <summary>
        /// A slide belongs to one cassette, so its session is the one holding that cassette.
        /// </summary>
        public FreezeSession GetBySlideId(string slideId)
        {
            // A deleted or unknown slide yields null rather than a session.
            var slide = _context.CassetteSlides.AsQueryable().FirstOrDefault(en => en.Id == slideId && !en.IsDeleted);
            if (slide == null)
            {
                return null;
            }
            // If several sessions hold the cassette, only the first one the query finds is
            // returned.
            return GetQueryable().FirstOrDefault(en => en.CassetteIds.Contains(slide.CassetteId));
        }

        /// <summary>
        /// A session is active until it is completed.
        /// </summary>
        public List<FreezeSession> GetActiveSession()
        {
            return GetQueryable().Where(en => en.CompletedTime == null).ToList();
        }
    }
}
