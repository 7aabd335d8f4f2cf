/*
 * Tray storage for cassette slides: tray lookup by slide id or slide code, paged filtering,
 * conversion of trays into write models for BulkWrite, and the activate and send-out actions on a
 * slide.
 */
using Models;
using Models.Request.CassetteSlideTray;
using MongoDB.Driver;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface ICassetteSlideTrayRepository : IRepository<CassetteSlideTray>
    {
        /// <summary>
        /// Takes a whole CaseStudy and a PathologyTechnique as the tray type, not a tray id.
        /// </summary>
        void CheckStatusJoinAndJoin(CaseStudy caseStudy, Constants.PathologyTechnique trayType);
        CassetteSlideTray GetBySlideId(string slideId);
        List<WriteModel<CassetteSlideTray>> ConvertListTrayToUpdateCommand(List<CassetteSlideTray> listTray);
        WriteModel<CassetteSlideTray> ConvertTrayToUpdateCommand(CassetteSlideTray tray);
        /// <summary>
        /// total is ref, so the caller must assign it before the call.
        /// </summary>
        List<CassetteSlideTray> GetListByFilter(FilterTrayRequest filter, ref int total);
        /// <summary>
        /// The tray holding the slide, with CaseStudyId set to the slide's case.
        /// </summary>
        CassetteSlideTray GetTrayBySlideCode(string cassetteSlideCode);
        /// <summary>
        /// Returns the affected CassetteSlide, not the tray.
        /// </summary>
        CassetteSlide Activate(ActivateCassetteSlideRequest request);
        void SendOutCassetteSlide(SendOutCassetteSlideRequest request);
    }
}
