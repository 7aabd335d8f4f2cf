/*
 * Freeze-session lookups by study, cassette or slide. A slide yields a single session, while a
 * study or cassette yields a list; GetActiveSession takes no argument.
 */
using Models;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface IFreezeSessionRepository : IRepository<FreezeSession>
    {
        List<FreezeSession> GetByStudyId(string studyId);
        List<FreezeSession> GetByCassetteId(string cassetteId);
        FreezeSession GetBySlideId(string slideId);
        List<FreezeSession> GetActiveSession();
    }
}
