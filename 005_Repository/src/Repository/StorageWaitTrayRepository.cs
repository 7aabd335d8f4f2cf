/*
 * Keeps the specimens that are waiting to be stored in a single StorageWaitTray document.
 * GetWaitTray returns the first tray found and creates an empty one when none exists.
 * SetSpecimenOnWait adds a specimen to that tray as a SpecimenOnWaitTray, which InitSpecimenOnTray
 * builds from the sort fields parsed out of the specimen code. After each add the list is kept
 * ordered and the whole tray is written back.
 */
using Models;
using Repository.IRepository;
using Utilities;
using System.Linq;
using Models.Common;
using System.Collections.Generic;
using MongoDB.Driver.Linq;
using log4net;

namespace Repository.Repository
{
    public partial class StorageWaitTrayRepository : GenericRepository<StorageWaitTray>, IStorageWaitTrayRepository
    {
        public StorageWaitTrayRepository(IDatabaseContext context) : base(context)
        { }

        public void SetSpecimenOnWait(Specimen specimen)
        {
            // A specimen whose technique needs no waiting is ignored, and so is one already on the
            // tray by Id, so calling this twice for one specimen adds it only once.
            if (!CheckPathologyNeedWait(specimen.PathologyTechnique))
                return;

            var waitTray = GetWaitTray();
            if (waitTray.SpecimensOnWaitTray.Exists(en => en.Id == specimen.Id))
                return;

            SpecimenOnWaitTray specimenOnTray = InitSpecimenOnTray(specimen);
            if (waitTray.SpecimensOnWaitTray.Any())
            {
                waitTray.SpecimensOnWaitTray.Add(specimenOnTray);
                // The list is re-sorted on every add, by year and then by specimen order, e.g.
                // (Year 1, order 9) comes before (Year 2, order 3).
                waitTray.SpecimensOnWaitTray = waitTray.SpecimensOnWaitTray
                                                        .OrderBy(en => en.DataSortCode.Year)
                                                        .ThenBy(en => en.DataSortCode.SpecimenOrder)
                                                        .ToList();
            }
            else
            {
                // A fresh list replaces the empty one before the first entry is added.
                waitTray.SpecimensOnWaitTray = new List<SpecimenOnWaitTray>();
                waitTray.SpecimensOnWaitTray.Add(specimenOnTray);
            }

            // Update replaces the tray document by its Id, writing the whole modified list.
            Update(waitTray.Id, waitTray);
            log.Fatal($"Bệnh phẩm xếp chờ lưu kho {specimenOnTray.Id}");
        }

        /// <summary>
        /// Treats the first tray document as the only one. On an empty collection the first call
        /// inserts a new StorageWaitTray and returns what Add returns.
        /// </summary>
        public StorageWaitTray GetWaitTray()
        {
            var result = GetQueryable().FirstOrDefault();
            if (result == null)
            {
                return Add(new StorageWaitTray());
            }

            return result;
        }

        public SpecimenOnWaitTray InitSpecimenOnTray(Specimen specimen)
        {
            SpecimenOnWaitTray specimenOnTray = new SpecimenOnWaitTray();
            specimenOnTray.DataSortCode = new DataSortCode();
            specimenOnTray.Id = specimen.Id;
            specimenOnTray.Code = specimen.Code;
            specimenOnTray.PathologyTechnique = specimen.PathologyTechnique;

            var dataSortDict = PathologyUtilities.GetDataSort(specimen.Code);

            // A year or order that does not parse as an integer is skipped, which leaves that
            // DataSortCode field as constructed and changes where the specimen lands in the sort.
            if (int.TryParse(dataSortDict[Constants.PATHOLOGY_CODE_FIELD.YEAR], out int yearCode))
            {
                specimenOnTray.DataSortCode.Year = yearCode;
            }

            if (int.TryParse(dataSortDict[Constants.PATHOLOGY_CODE_FIELD.SPECIMEN_ORDER], out int specimenOrder))
            {
                specimenOnTray.DataSortCode.SpecimenOrder = specimenOrder;
            }

            return specimenOnTray;
        }
        private static readonly ILog log = LogManager.GetLogger(typeof(StorageWaitTrayRepository));
    }
}
