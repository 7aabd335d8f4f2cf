/*
 * Specimen timelines read by specimen id or by specimen, with wait, processing and done nodes
 * recorded through InitLog calls and a separate ExcuteDB call.
 */
using Models;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
	public interface ISpecimenTimelineRepository: IRepository<SpecimenTimeline>
	{
        List<SpecimenTimeline> GetTimelineBySpecimenId(string specimenId);

        void InitLogWaitNode(Specimen specimen);
        void InitLogProcessingNode(Specimen specimen);
        void InitLogDoneNode(Specimen specimen);

        void ExcuteDB();

        /// <summary>
        /// Takes the whole Specimen, while GetTimelineBySpecimenId takes only its id.
        /// </summary>
        List<SpecimenTimeline> GetSpecimenTimelines(Specimen specimen);
    }
}
