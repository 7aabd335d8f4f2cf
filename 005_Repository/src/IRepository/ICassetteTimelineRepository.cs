/*
 * Timeline storage for cassettes: GetCassetteTimelines reads the entries for one cassette, three
 * InitLog calls record wait, processing and done nodes, and ExcuteDB is a separate call with no
 * arguments.
 */
using Models;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface ICassetteTimelineRepository: IRepository<CassetteTimeline>
    {
        List<CassetteTimeline> GetCassetteTimelines(Cassette cassette);
        void InitLogWaitNode(Cassette cassette);
        void InitLogProcessingNode(Cassette cassette);
        void InitLogDoneNode(Cassette cassette);
        void ExcuteDB();
    }
}
