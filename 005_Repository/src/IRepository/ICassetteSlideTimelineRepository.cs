/*
 * Timeline storage for cassette slides: GetSlideTimelines reads the entries for one slide, the
 * three InitLog calls record wait, processing and done nodes, and ExcuteDB is a separate call that
 * takes no arguments.
 */
using Models;
using Models.Request.CassetteSlide;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface ICassetteSlideTimelineRepository : IRepository<CassetteSlideTimeline>
    {
        List<CassetteSlideTimeline> GetSlideTimelines(CassetteSlide slide);
        void InitLogWaitNode(CassetteSlide slide);
        void InitLogProcessingNode(CassetteSlide slide);
        void InitLogDoneNode(CassetteSlide slide);
        void ExcuteDB();
    }
}
