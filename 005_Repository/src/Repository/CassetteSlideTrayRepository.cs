/*
 * Queues cases per tray technique and lays their slides onto numbered trays, then moves the slides
 * on after reading. Activate flags a scanned slide as matched. Once every slide of its cassette is
 * matched, it records the cassette as available on the case and calls CheckStatusJoinAndJoin. That
 * method runs under one static lock and works through the technique's wait queue, sorted by OBR
 * code, from the head while the head case has every needed cassette available. For each such case,
 * CalcNumOrderOfCaseStudy orders the slides and fills trays chosen by GetAvailTray through
 * JoinSlideOnTray, up to maxSlot slots per tray. SendOutCassetteSlide advances a case's on-tray
 * slides and marks each emptied tray as done; the other methods serve paged tray queries, lookups
 * and bulk update commands.
 */
using log4net;
using Models;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using Repository.IRepository;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Utilities;
using static Utilities.Constants;

namespace Repository.Repository
{
    /// <summary>
    /// Tray repository that also reads and writes cassettes, slides, cases and wait trays through
    /// the injected repositories and the shared database context.
    /// </summary>
    public class CassetteSlideTrayRepository : GenericRepository<CassetteSlideTray>, ICassetteSlideTrayRepository
    {
        private readonly IDatabaseContext _context;
        private readonly ICassetteSlideRepository _cassetteSlideRepository;
        private readonly ICaseStudyRepository _caseStudyRepository;
        private readonly ICassetteSlideWaitTrayRepository _cassetteSlideWaitTrayRepository;
        private readonly ICassetteRepository _cassetteRepository;
        private readonly ISystemConfigRepository _systemConfigRepository;
        /// <summary>
        /// Static, so every instance in the process shares it and only one join pass at a time
        /// reads and rewrites the wait queues.
        /// </summary>
        private static readonly object _joinTrayWaitLock = new object();
        /// <summary>
        /// Trace text appended to during a join pass and written at fatal level when the pass ends
        /// or throws.
        /// </summary>
        public string logContent = "Xếp lên khay\n";
        private static readonly ILog log = LogManager.GetLogger(typeof(CassetteSlideTrayRepository));

        /// <summary>
        /// Slots per tray; the constructor replaces 20 with SendOutSlidesTrayNum from the first
        /// system config when any config exists.
        /// </summary>
        private readonly int maxSlot = 20;
        public CassetteSlideTrayRepository(IDatabaseContext context,
                                           ICassetteRepository cassetteRepository,
                                           ICassetteSlideRepository cassetteSlideRepository,
                                           ICassetteSlideWaitTrayRepository cassetteSlideWaitTrayRepository,
                                           ICaseStudyRepository caseStudyRepository,
                                           ISystemConfigRepository systemConfigRepository) : base(context)
        {
            _context = context;
            _cassetteRepository = cassetteRepository;
            _cassetteSlideRepository = cassetteSlideRepository;
            _cassetteSlideWaitTrayRepository = cassetteSlideWaitTrayRepository;
            _caseStudyRepository = caseStudyRepository;
            _systemConfigRepository = systemConfigRepository;
            // Config is read once here, so this instance does not see later config changes.
            var systemConfigs = _systemConfigRepository.GetAll();
            SystemConfig systemConfig = new SystemConfig();
            if (systemConfigs != null && systemConfigs.Count() > 0)
            {

                systemConfig = systemConfigs.First();
                maxSlot = systemConfig.SendOutSlidesTrayNum;
            }
        }

        /// <summary>
        /// Queues the case on its technique's wait tray, then places the head case's slides while
        /// that case has all its cassettes available, moving on to the next head after each placed
        /// case.
        /// </summary>
        public void CheckStatusJoinAndJoin(CaseStudy caseStudy, Constants.PathologyTechnique cassetteSlidePathology)
        {
            try
            {
                lock (_joinTrayWaitLock)
                {
                    // HIC_HE shares the IHC_FOR_HER2 queue and trays, and ELECTRON_MICROSCOPY
                    // shares HISTOLOGY's; the original technique is still used below to choose
                    // cassettes and filter slides, and each next queued case uses its own.
                    var trayType = cassetteSlidePathology;
                    if (trayType == Constants.PathologyTechnique.HIC_HE)
                    {
                        trayType = Constants.PathologyTechnique.IHC_FOR_HER2;
                    }
                    if (trayType == Constants.PathologyTechnique.ELECTRON_MICROSCOPY)
                    {
                        trayType = Constants.PathologyTechnique.HISTOLOGY;
                    }
                    // One wait tray per tray technique, created on first use.
                    var tray = _cassetteSlideWaitTrayRepository.GetQueryable().FirstOrDefault(en => en.pathologyTechnique == trayType);
                    if (tray == null)
                    {
                        tray = _cassetteSlideWaitTrayRepository.Add(new CassetteSlideWaitTray
                        {
                            pathologyTechnique = trayType
                        });
                        logContent += "Tạo khay chờ " + trayType.ToString() + "\n";
                    }
                    logContent += "Khay chờ " + trayType.ToString() + " id " + tray.Id + "\n";

                    // A case is queued once; a repeat call for a queued case only runs the loop
                    // below.
                    var caseStudyOnTray = tray.caseStudiesOnWaitTray.FirstOrDefault(en => en.Id == caseStudy.Id);

                    if (caseStudyOnTray == null)
                    {
                        caseStudyOnTray = new CaseStudyOnWaitTray
                        {
                            Id = caseStudy.Id,
                            OBRCode = caseStudy.OBRCode,
                        };
                        tray.caseStudiesOnWaitTray.Add(caseStudyOnTray);
                        // Re-sorting keeps the smallest OBR code at the head; e.g. with "B2"
                        // queued, adding "A1" puts "A1" first, so "B2" waits behind it.
                        tray.caseStudiesOnWaitTray = tray.caseStudiesOnWaitTray.OrderBy(en => en.OBRCode).ToList();
                        logContent += "Tạo ca chờ " + trayType.ToString() + " | ";
                        // Saved at once so the new queue entry persists even if the loop below
                        // throws.
                        tray = _cassetteSlideWaitTrayRepository.Update(tray.Id, tray);
                    }
                    logContent += "Ca chờ " + caseStudyOnTray.Id + " " + caseStudyOnTray.OBRCode + " | ";
                    int countExcep = 0;
                    // Each pass handles the current head case; countExcep caps the chain at 100
                    // passes.
                    do
                    {
                        countExcep++;
                        // Kiêm tra phần đầu của queue tray có khớp với study
                        if (tray.caseStudiesOnWaitTray.First().Id != caseStudyOnTray.Id)
                        {
                            // A case that is not at the head waits; it is reached later when the
                            // cases ahead of it are placed and it becomes the head.
                            logContent += "Ca xem xét " + caseStudyOnTray.Id + " " + caseStudyOnTray.OBRCode + " Không phải ca nhỏ nhất\n";
                            logContent += "Ca nhỏ nhất trên khay là " + tray.caseStudiesOnWaitTray.First().Id+" "+tray.caseStudiesOnWaitTray.First().OBRCode + " Không phải ca nhỏ nhất\n";
                            break;
                        }
                        // Lấy ra danh sách slide id từ TrackPathologyData của Study

                        List<string> cassetteIds = GetCassetteIdsNeedCheck(cassetteSlidePathology, caseStudy);

                        // Nếu danh sách slide id vẫn còn chưa có slide slidematch thì return (break vòng lặp) để đợi den lượt
                        if (cassetteIds.Except(caseStudy.TrackPathologyData.CassetteIdsAvailMatch).Any())
                        {
                            // Waits while any needed cassette is still unmatched; e.g. needed {c1,
                            // c2} with only {c1} available gives Except = {c2}, so nothing is
                            // placed yet.
                            break;
                        }

                        // Get các cassette của study và các cassetteslide của study cần lên khay t
                        var cassettes = _cassetteRepository.GetByIds(cassetteIds);
                        // Slide ids are those of the needed cassettes that are also listed on the
                        // case.
                        var cassetteIdAndSlideIds = cassettes.SelectMany(en => en.CassetteSlideIds).ToList().Intersect(caseStudy.CassetteSlideIds).ToList();
                        var slides = _cassetteSlideRepository.GetByIds(cassetteIdAndSlideIds);

                        #region Lấy slide cho từng loại requets test
                        if (cassetteSlidePathology != Constants.PathologyTechnique.CRYOSECTION_HISTOLOGY)
                        {
                            // Cryosection slides go only on cryosection trays.
                            slides = slides.Where(en => en.PathologyTechnique != Constants.PathologyTechnique.CRYOSECTION_HISTOLOGY).ToList();
                        }
                        if (cassetteSlidePathology == Constants.PathologyTechnique.HIC_HE)
                        {
                            // cho thằng HE chỉ lấy HIC HE thôi
                            slides = slides.Where(en => en.PathologyTechnique == Constants.PathologyTechnique.HIC_HE).ToList();
                        }
                        
                        #endregion

                        logContent += "Tính vị trí cho các lam của ca "+caseStudyOnTray.Id + " " + caseStudyOnTray.OBRCode + "\n";
                        // Slides go onto trays of the shared trayType, so HIC_HE slides share
                        // IHC_FOR_HER2 trays.
                        CalcNumOrderOfCaseStudy(slides, cassettes, trayType);

                        // Cập nhật trạng thái ca, cassettes, cassetteslides, tray chờ
                        // lấy ra ca nhỏ nhất xóa không ở trên tray

                        tray.caseStudiesOnWaitTray.Remove(caseStudyOnTray);

                        #region Remove các thằng cassetteid đã match của ca ra khỏi list cassetteIdsAvailMatch
                        // Consumed cassettes leave the available list, so another pass for the
                        // same case waits until they are matched again.
                        foreach (var cassetteId in cassetteIds)
                        {
                            caseStudy.TrackPathologyData.CassetteIdsAvailMatch.Remove(cassetteId);
                        }
                        #endregion

                        List<CassetteSlide> cassetteSlidesToUpdate = new List<CassetteSlide>();
                        #region Cập nhật slide đang được xử lý
                        foreach (var slide in slides)
                        {
                            // Only slides still waiting change status; slides in other states keep
                            // theirs although CalcNumOrderOfCaseStudy already placed them.
                            if (slide.Status == CASESTUDY_STATUS.WAIT_MOVE_TRAY)
                            {
                                slide.Status = CASESTUDY_STATUS.ON_TRAY;
                                cassetteSlidesToUpdate.Add(slide);
                            }
                        }
                        #endregion
                        #region Cập nhật trạng thái mới nhất của ca
                        // Persists the shortened available list for this case.
                        _caseStudyRepository.Update(caseStudy.Id, caseStudy);
                        #endregion
                        // Join những slide này lên các khay là xong
                        if (cassetteSlidesToUpdate.Any())
                        {
                            _cassetteSlideRepository.BulkWrite(_cassetteSlideRepository.ConvertListCassetteSlideToUpdateCommand(cassetteSlidesToUpdate));
                        }
                        if (tray.caseStudiesOnWaitTray.Any())
                        {
                            // Nếu khay còn hàng -> xét tiếp ca tiếp theo nhỏ nhất
                            // xét ca tiếp theo
                            caseStudyOnTray = tray.caseStudiesOnWaitTray.FirstOrDefault();

                            // The next head case is loaded with its own technique for filtering,
                            // while trayType stays that of the first call.
                            caseStudy = _caseStudyRepository.GetById(caseStudyOnTray.Id);
                            cassetteSlidePathology = caseStudy.PathologyTechnique;
                            logContent += "ca tiếp trên khay" + caseStudyOnTray.Id + " " + caseStudyOnTray.OBRCode + "\n";
                        }
                        else
                        {
                            // Queue is empty, so the pass ends.
                            break;
                        }
                        if (countExcep == 100)
                        {
                            logContent += "countExcep == 100 \n";
                            break;
                        }
                    } while (true);
                    // The queue, with the placed cases removed, is saved once after the loop.
                    _cassetteSlideWaitTrayRepository.Update(tray.Id, tray);
                    log.Fatal(logContent);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so callers never see a failure, and writes
                // already made stay.
                log.Fatal(logContent);
                log.Fatal(ex.Message);
            }

        }


        /// <summary>
        /// Maps a technique to the cassette ids it needs: HISTOLOGY joins two lists into a new
        /// list, the next four return the case's own list instance, and any other value,
        /// ELECTRON_MICROSCOPY included, gives an empty list.
        /// </summary>
        public List<string> GetCassetteIdsNeedCheck(PathologyTechnique cassetteSlidePathology, CaseStudy study)
        {
            List<string> cassetteIds = new List<string>();
            switch (cassetteSlidePathology)
            {
                case Constants.PathologyTechnique.HISTOLOGY:
                    cassetteIds.AddRange(study.TrackPathologyData.CassetteIdsHistology);
                    cassetteIds.AddRange(study.TrackPathologyData.CassetteIdsBoneHistopathology);
                    break;
                case Constants.PathologyTechnique.CRYOSECTION_HISTOLOGY:
                    cassetteIds = study.TrackPathologyData.CassetteIdsCryosectionHistology;
                    break;
                case Constants.PathologyTechnique.FNA:
                    cassetteIds = study.TrackPathologyData.CassetteIdsCytology;
                    break;
                case Constants.PathologyTechnique.IHC_FOR_HER2:
                    cassetteIds = study.TrackPathologyData.CassetteIdsHIC;
                    break;
                case Constants.PathologyTechnique.HIC_HE:
                    cassetteIds = study.TrackPathologyData.CassetteIdsHIC_HE;
                    break;
            }
            return cassetteIds;
        }

        /// <summary>
        /// Places all given slides onto trays of trayType, one tray per pass, and writes each
        /// slide's TrayId.
        /// </summary>
        public void CalcNumOrderOfCaseStudy(List<CassetteSlide> slides, List<Cassette> cassettes, PathologyTechnique trayType)
        {
            // Sắp xếp cassettes theo thời gian tạo
            cassettes = cassettes.OrderBy(en => en.CreatedDate).Select(en => en).ToList();
            // Đưa danh sách cassette id vào 1 list
            List<string> cassetteIds = cassettes.Select(en => en.Id).ToList();
            // sắp xếp slide cảu cassette theo thứ tự (số thứ tự của cassette phụ thuộc vào test, tránh trường hợp overlap)
            List<CassetteSlide> orderedSlides = new List<CassetteSlide>();
            // Slides are grouped by cassette in cassette creation order, then by slide creation; a
            // slide whose cassette is not in cassettes is dropped.
            foreach (var cass in cassettes)
            {
                var tmpSlides = slides.Where(en => en.CassetteId == cass.Id).OrderBy(en => en.CreatedDate).ToList();
                orderedSlides.AddRange(tmpSlides);
            }
            // Nhóm các slide cùng type vào 1 khay
            if (!orderedSlides.Any())
            {
                return;
            }
            // Example with maxSlot 20: 25 slides fill 20 slots in the first pass, and the
            // remaining 5 go to another tray in the second.
            do
            {
                int countSlide = orderedSlides.Count();
                // Lấy tray trống 
                var availTray = GetAvailTray(countSlide, trayType);
                // The ref lists come back holding only the slides not yet placed and their
                // cassette ids, which ends the loop once all are placed.
                var slideIdsJoinedTray = JoinSlideOnTray(availTray, ref cassetteIds, ref orderedSlides);
                availTray.Status = TRAY_STATUS.ON_SHELF;
                // Tray takes the study of the first slide; with no slides the current value is
                // kept.
                availTray.CaseStudyId = slides.FirstOrDefault()?.StudyId ?? availTray.CaseStudyId;
                // Cập nhật các slide 
                availTray = Update(availTray.Id, availTray);
                // TrayId is written only to non-deleted slides placed in this pass.
                _context.CassetteSlides.UpdateMany(
                    Builders<CassetteSlide>.Filter.And(Builders<CassetteSlide>.Filter.In(en => en.Id, slideIdsJoinedTray), Builders<CassetteSlide>.Filter.Eq(en => en.IsDeleted, false)),
                    Builders<CassetteSlide>.Update.Set(en => en.TrayId, availTray.Id));
            }
            while (orderedSlides.Count() > 0);
        }

        /// <summary>
        /// Here availSlot is the number of slots already taken; e.g. maxSlot 20, 15 taken, 5
        /// required gives 5 &gt;= 5, true.
        /// </summary>
        public bool IsHasSlotJoin(int slotRequired, int availSlot)
        {
            return maxSlot - availSlot >= slotRequired;
        }

        public CassetteSlideTray GetAvailTray(int slotRequired, PathologyTechnique trayType)
        {
            // Largest slide count a tray may hold and still fit all slides; e.g. maxSlot 20 and 6
            // required give 14, and 25 required give 0, so only an empty tray qualifies. The first
            // query takes the lowest-numbered such tray of the type that is not done.
            int availSlot = (maxSlot - slotRequired) < 0 ? 0 : maxSlot - slotRequired;
            // Lấy tray cuối cùng để so sánh
            var lastTray = _context.CassetteSlideTrays.Find(Builders<CassetteSlideTray>.Filter.And(
                                                                        Builders<CassetteSlideTray>.Filter.Eq(en => en.IsDeleted, false),
                                                                        Builders<CassetteSlideTray>.Filter.Ne(en => en.Status, TRAY_STATUS.RECEIVED_RESULTS_OF_THE_SCANNER),
                                                                        Builders<CassetteSlideTray>.Filter.Eq(en => en.PathologyTechnique, trayType),
                                                                        Builders<CassetteSlideTray>.Filter.SizeLte(en => en.CassetteSlidesOnTray, availSlot)))
                                                .Sort(Builders<CassetteSlideTray>.Sort.Ascending(en => en.NumOrder))
                                                .FirstOrDefault();
            // Highest-numbered tray of this type already on the shelf.
            var lastTrayJoined = _context.CassetteSlideTrays.Find(Builders<CassetteSlideTray>.Filter.And(
                                                               Builders<CassetteSlideTray>.Filter.Eq(en => en.IsDeleted, false),
                                                               Builders<CassetteSlideTray>.Filter.Eq(en => en.PathologyTechnique, trayType),
                                                               Builders<CassetteSlideTray>.Filter.Eq(en => en.Status, TRAY_STATUS.ON_SHELF)))
                                       .Sort(Builders<CassetteSlideTray>.Sort.Descending(en => en.NumOrder))
                                       .FirstOrDefault();
            // No tray with room exists, so a new one is numbered after the last.
            if (lastTray == null)
            {
                return CreateNewTray(trayType);
            }
            // Neu nho hon available slot thi
            if ((maxSlot - lastTray.CassetteSlidesOnTray.Count()) >= slotRequired)
            {
                // Neu khay trong thi dung
                if (lastTray.Status == TRAY_STATUS.DEFAULT)
                {
                    // A DEFAULT tray has not been shelved, so it can be filled.
                    return lastTray;
                }
                // Nếu khay trống còn sau khay cháy thì tạo mới
                if (lastTray.NumOrder < lastTrayJoined.NumOrder)
                {
                    // A shelved candidate numbered below the latest shelved tray is not refilled;
                    // a new tray keeps placements moving forward.
                    return CreateNewTray(trayType);
                }
                return lastTray;
            }

            // Reached when the candidate still lacks room, e.g. 25 required and an empty 20-slot
            // tray; the new tray is filled only up to maxSlot and the rest wait for the next pass.
            return CreateNewTray(trayType);
        }

        /// <summary>
        /// New trays are numbered per technique: highest NumOrder plus one, or 1 for the first
        /// tray.
        /// </summary>
        public CassetteSlideTray CreateNewTray(PathologyTechnique trayType)
        {
            var lastTray = GetQueryable()
                                .Where(en => en.PathologyTechnique == trayType)
                                .OrderByDescending(en => en.NumOrder)
                                .FirstOrDefault();
            var newOrder = 1;
            if (lastTray != null)
            {
                newOrder = lastTray.NumOrder + 1;
            }
            return Add(new CassetteSlideTray
            {
                NumOrder = newOrder,
                PathologyTechnique = trayType,
                Status = TRAY_STATUS.DEFAULT,
                CassetteSlidesOnTray = new List<CassetteSlideOnTray>()
            });
        }

        /// <summary>
        /// Appends slides to the tray in cassette order until the tray reaches maxSlot, and shrinks
        /// both ref lists to what is left.
        /// </summary>
        public List<string> JoinSlideOnTray(CassetteSlideTray tray, ref List<string> cassetteIds, ref List<CassetteSlide> cassetteSlides)
        {
            // Cho num order tiếp theo của ô
            var numOrder = tray.CassetteSlidesOnTray.Count() + 1;
            //Tạo các biến clone để tranág thay đổi trực tiếp vào
            List<string> tmpCassIds = new List<string>(cassetteIds);
            // Copies take the removals while the loops iterate the unchanged originals.
            List<CassetteSlide> tmpCassSlides = new List<CassetteSlide>(cassetteSlides);
            // Biến chứa id lam đã xếp lên khay
            List<string> cassetteSlideIdJoindedToTray = new List<string>();
            var isFull = false;
            foreach (var cassId in cassetteIds)
            {
                tmpCassIds.Remove(cassId);
                foreach (var slide in cassetteSlides.Where(en => en.CassetteId == cassId).OrderBy(en => en.CreatedDate).ToList())
                {
                    tmpCassSlides.Remove(slide);
                    cassetteSlideIdJoindedToTray.Add(slide.Id);
                    tray.CassetteSlidesOnTray.Add(new CassetteSlideOnTray
                    {
                        Id = slide.Id,
                        NumOrder = numOrder,
                        CassetteId = cassId,
                        StudyId = slide.StudyId
                    });
                    numOrder++;
                    if (numOrder > maxSlot)
                    {
                        isFull = true;
                        break;
                    }

                }
                if (isFull)
                {
                    break;
                }
            }
            cassetteSlides = tmpCassSlides;
            // Remaining cassette ids are rebuilt from remaining slides, keeping their cassette
            // order.
            cassetteIds = tmpCassSlides.Select(en => en.CassetteId).Distinct().ToList();
            return cassetteSlideIdJoindedToTray;
        }

        /// <summary>
        /// Finds the tray whose slot list holds the slide id.
        /// </summary>
        public CassetteSlideTray GetBySlideId(string slideId)
        {
            return GetQueryable().FirstOrDefault(en => en.CassetteSlidesOnTray.Any(en => en.Id == slideId));
        }

        /// <summary>
        /// Update touches only the slot list and status of the matching non-deleted tray.
        /// </summary>
        public WriteModel<CassetteSlideTray> ConvertTrayToUpdateCommand(CassetteSlideTray tray)
        {
            return new UpdateOneModel<CassetteSlideTray>(
                    Builders<CassetteSlideTray>.Filter.And(
                            Builders<CassetteSlideTray>.Filter.Eq(en => en.Id, tray.Id),
                            Builders<CassetteSlideTray>.Filter.Eq(en => en.IsDeleted, false)),
                    Builders<CassetteSlideTray>.Update.Set(en => en.CassetteSlidesOnTray, tray.CassetteSlidesOnTray)
                                                      .Set(en => en.Status, tray.Status));
        }

        public List<WriteModel<CassetteSlideTray>> ConvertListTrayToUpdateCommand(List<CassetteSlideTray> listTray)
        {
            List<WriteModel<CassetteSlideTray>> listUpdateCommand = new List<WriteModel<CassetteSlideTray>>();
            foreach (var tray in listTray)
            {
                listUpdateCommand.Add(ConvertTrayToUpdateCommand(tray));
            }
            return listUpdateCommand;
        }

        /// <summary>
        /// Total counts all matches before paging; pageSize 0 returns everything as page 1, and
        /// page 3 with pageSize 10 skips 20.
        /// </summary>
        public List<CassetteSlideTray> GetListByFilter(Models.Request.CassetteSlideTray.FilterTrayRequest filter, ref int total)
        {
            var items = GetQuery(filter);
            total = items.Count();
            if (filter.pageSize == 0)
            {
                filter.pageSize = total > 0 ? total : 10000;
                filter.page = 1;
            }
            return items.Skip((filter.page - 1) * filter.pageSize).Take(filter.pageSize).ToList();
        }

        /// <summary>
        /// Filters by status list and technique, then sorts by the first sort entry; an unlisted
        /// field name leaves the query unsorted, and no sort gives descending Id.
        /// </summary>
        public IMongoQueryable<CassetteSlideTray> GetQuery(Models.Request.CassetteSlideTray.FilterTrayRequest request)
        {
            var items = GetQueryable();

            if (request.trayStatus != null && request.trayStatus.Any())
            {
                items = items.Where(en => request.trayStatus.Contains(en.Status));
            }

            if (request.PathologyTechnique != null)
            {
                items = items.Where(en => en.PathologyTechnique == request.PathologyTechnique);
            }

            string fieldName = "";
            var isOrderByAsc = true;
            // Only the first sort entry is used; any dir other than "asc" sorts descending.
            if (request.sort != null && request.sort.Length != 0)
            {
                fieldName = request.sort[0].field;
                isOrderByAsc = request.sort[0].dir == "asc";
            }
            if (string.IsNullOrEmpty(fieldName))
            {
                items = items.OrderByDescending(t => t.Id);
            }
            else
            {
                if (isOrderByAsc)
                {
                    switch (fieldName)
                    {
                        case "NumOrder":
                            items = items.OrderBy(t => t.NumOrder);
                            break;
                        case "Status":
                            items = items.OrderBy(t => t.Status);
                            break;
                        case "CreatedDate":
                            items = items.OrderBy(t => t.CreatedDate);
                            break;
                    }
                }
                else
                {
                    switch (fieldName)
                    {
                        case "NumOrder":
                            items = items.OrderByDescending(t => t.NumOrder);
                            break;
                        case "Status":
                            items = items.OrderByDescending(t => t.Status);
                            break;
                        case "CreatedDate":
                            items = items.OrderByDescending(t => t.CreatedDate);
                            break;
                    }
                }
            }
            return items;
        }

        public CassetteSlideTray GetTrayBySlideCode(string cassetteSlideCode)
        {
            var slide = _cassetteSlideRepository.GetByCode(cassetteSlideCode);
            // The slide's TrayId is used when set, otherwise the tray slot lists are searched.
            var tray = slide == null ? null : (slide.TrayId != null ? GetById(slide.TrayId) : GetBySlideId(slide.Id));
            if (tray == null)
            {
                throw new MDataException("Không tìm thấy khay");
            }
            // The study id is set on the returned object only and is not saved.
            tray.CaseStudyId = slide.StudyId;
            return tray;
        }

        /// <summary>
        /// Marks the scanned slide as matched by the user; once every slide of its cassette is
        /// matched, the cassette is available, and the case, which waits for all of its
        /// cassettes, is queued for a tray.
        /// Returns null for an unknown code.
        /// </summary>
        public CassetteSlide Activate(Models.Request.CassetteSlideTray.ActivateCassetteSlideRequest request)
        {
            var slide = _cassetteSlideRepository.GetByCode(request.CassetteSlideCode);
            if (slide == null)
            {
                return null;
            }
            slide.IsMatchTray = true;
            slide.CurrentUserId = request.currentUserId;
            slide.CurrentUserFullname = request.currentUserFullname;
            // Saved before the query below so this slide counts as matched.
            _cassetteSlideRepository.Update(slide.Id, slide);

            var caseStudy = _caseStudyRepository.GetById(slide.StudyId);
            var cassette = _cassetteRepository.GetById(slide.CassetteId);
            // Checks every slide of the same cassette, whatever its study.
            bool allMatched = !_cassetteSlideRepository.GetQueryable().Any(en => en.CassetteId == slide.CassetteId && en.IsMatchTray != true);
            if (caseStudy != null && cassette != null && allMatched)
            {
                caseStudy = _caseStudyRepository.AddTrackCassette(caseStudy, _cassetteRepository.GetByIds(caseStudy.CassetteIds).ToArray(), slide.PathologyTechnique);
                // Adds only the cassette's slide ids not yet on the case, so repeats add nothing.
                caseStudy.CassetteSlideIds.AddRange(cassette.CassetteSlideIds.Except(caseStudy.CassetteSlideIds).ToList());
                // Guard keeps the cassette listed once among the available ones.
                if (!caseStudy.TrackPathologyData.CassetteIdsAvailMatch.Contains(cassette.Id))
                {
                    caseStudy.TrackPathologyData.CassetteIdsAvailMatch.Add(cassette.Id);
                }
                _caseStudyRepository.Update(caseStudy.Id, caseStudy);
                CheckStatusJoinAndJoin(caseStudy, slide.PathologyTechnique);
            }
            return slide;
        }

        /// <summary>
        /// Moves the case's slides on trays to the next step for the reading doctor; a tray with no
        /// slide left on it is marked as sent out.
        /// </summary>
        public void SendOutCassetteSlide(Models.Request.CassetteSlideTray.SendOutCassetteSlideRequest request)
        {
            var caseStudy = _caseStudyRepository.GetById(request.studyId);
            if (caseStudy == null)
            {
                throw new MDataException("Không tìm thấy chỉ định");
            }
            var slides = _cassetteSlideRepository.GetQueryable().Where(en => en.StudyId == request.studyId && en.Status == CASESTUDY_STATUS.ON_TRAY).ToList();
            // The next status comes from the case's technique, not from each slide's.
            var nextStatus = PathologyUtilities.GetRegularNextStatus(caseStudy.PathologyTechnique, CASESTUDY_STATUS.ON_TRAY);
            var slideIds = slides.Select(en => en.Id).ToList();
            // Also clears the user who matched each slide.
            _context.CassetteSlides.UpdateMany(Builders<CassetteSlide>.Filter.In(en => en.Id, slideIds),
                Builders<CassetteSlide>.Update.Set(en => en.Status, nextStatus).Set(en => en.CurrentUserId, null).Set(en => en.CurrentUserFullname, null));
            // Visits each tray that held any of these slides.
            foreach (var trayId in slides.Where(en => en.TrayId != null).Select(en => en.TrayId).Distinct().ToList())
            {
                var tray = GetById(trayId);
                var trayslideIds = tray.CassetteSlidesOnTray.Select(en => en.Id).ToList();
                // Runs after the update above, so this case's slides no longer count as on tray; a
                // tray with none left is marked done with the current time.
                if (!_cassetteSlideRepository.GetQueryable().Any(en => trayslideIds.Contains(en.Id) && en.Status == CASESTUDY_STATUS.ON_TRAY))
                {
                    tray.Status = TRAY_STATUS.RECEIVED_RESULTS_OF_THE_SCANNER;
                    tray.CompletedSendOutDate = DateTime.Now;
                    Update(tray.Id, tray);
                }
            }
        }
    }
}
