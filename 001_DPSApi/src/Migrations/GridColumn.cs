/*
 * Three MongoDB migrations under MongoDBMigrations.IMigration, at versions 2.0.2, 2.0.3 and 2.0.4,
 * set up list-grid data and fill in one case-study figure. The first and third seed one GridColumn
 * document for each grid type (ReceiveSlide, CaseStudy, MainHistoPathology), holding the column
 * key, Vietnamese header, sort property and CSS width of each column. Each seed is written only
 * when no document of that Type exists yet, so running Up again adds nothing. The second counts,
 * for each CaseStudy without a SlideCount field, the Slides that point at it with State 4, and
 * stores that count. All Down methods are empty, so rolling back leaves every inserted or updated
 * document in place.
 */
using Models;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using static Utilities.Constants;

namespace DPSApi.Migrations
{
    /// <summary>
    /// Seeds the ReceiveSlide and CaseStudy grid layouts, each with 18 columns, in two independent
    /// check-then-insert steps within one Up call.
    /// </summary>
    internal class _20241112154300_MigrateFromMVC_InitGridColumns : MongoDBMigrations.IMigration
    {
        /// <summary>
        /// Version 2.0.2 sits just below the SlideCount backfill at 2.0.3 and the pathology grid at
        /// 2.0.4 in this file.
        /// </summary>
        public MongoDBMigrations.Version Version => new MongoDBMigrations.Version(2, 0, 2);

        public string Name => "Migrate from MVC: init data in GridColumn";

        /// <summary>
        /// Down is empty, so stepping back past 2.0.2 leaves both seeded GridColumn documents in
        /// the collection.
        /// </summary>
        public void Down(IMongoDatabase database)
        {
        }

        public void Up(IMongoDatabase database)
        {
            // The collection name comes from the type name, so it is "GridColumn"; renaming the
            // model class would point this at a different collection.
            var collection = database.GetCollection<GridColumn>(typeof(GridColumn).Name);

            // One filter variable is reused: it is first set to ReceiveSlide and then reassigned
            // to CaseStudy.
            FilterDefinition<GridColumn> filter;

            // The match is on Type alone, with no IsDeleted condition, so a soft-deleted document
            // of this type still counts as existing and blocks the seed.
            filter = Builders<GridColumn>.Filter.Eq(en => en.Type, GridType.ReceiveSlide);

            // FirstOrDefault gives null when no document of this Type exists, which is the only
            // case in which the seed below runs.
            var item = collection.Find(filter).FirstOrDefault();

            // If a ReceiveSlide layout already exists, it is kept unchanged, even if its columns
            // differ from this list.
            if (item == null)
            {
                // The new document has IsDeleted false and an 18-column list; no Id is set here,
                // so the driver supplies it on insert.
                var column = new GridColumn()
                {
                    Type = GridType.ReceiveSlide,
                    IsDeleted = false,
                    Columns = new List<MColumn>()
                    {
                        new MColumn()
                        {
                            // Field is the camelCase key and SortField the PascalCase property
                            // name; here both createdDate and createdTime use CreatedTime as their
                            // SortField.
                            Field = "state",
                            Header = "Trạng thái",
                            SortField = "State",
                            Width = "12rem",
                        },
                        new MColumn()
                        {
                            Field = "createdDate",
                            Header = "Ngày tạo",
                            SortField = "CreatedTime",
                            Width = "12rem",
                        },
                        new MColumn()
                        {
                            Field = "patientsName",
                            Header = "Tên bệnh nhân",
                            SortField = "PatientsName",
                            Width = "12rem",
                        },
                        new MColumn()
                        {
                            Field = "patientCode",
                            Header = "Mã bệnh nhân",
                            SortField = "PatientCode",
                            Width = "10rem",
                        },
                        new MColumn()
                        {
                            Field = "createdTime",
                            Header = "Ngày lấy mẫu",
                            SortField = "CreatedTime",
                            Width = "10rem",
                        },
                        new MColumn()
                        {
                            Field = "specimensCode",
                            Header = "Mã bệnh phẩm",
                            SortField = "SpecimensCode",
                            Width = "10rem",
                        },
                        new MColumn()
                        {
                            Field = "requestTypeLabel",
                            Header = "Loại yêu cầu",
                            SortField = "RequestTypeLabel",
                            Width = "10rem",
                        },

                        new MColumn()
                        {
                            Field = "slideCount",
                            Header = "Số lam kính",
                            SortField = "SlideCount",
                            Width = "8.5rem",
                        },
                        new MColumn()
                        {
                            Field = "bodyPart",
                            Header = "Vị trí lấy mẫu",
                            SortField = "BodyPart",
                            Width = "10rem",
                        },
                        new MColumn()
                        {
                            Field = "sourceHospital",
                            Header = "Nơi gửi mẫu",
                            SortField = "SourceHospital",
                            Width = "15rem",
                        },
                        new MColumn()
                        {
                            Field = "clinicalDiagnosis",
                            Header = "Chẩn đoán",
                            SortField = "ClinicalDiagnosis",
                            Width = "15rem",
                        },
                        new MColumn()
                        {
                            Field = "conclusion",
                            Header = "Kết luận",
                            SortField = "Conclusion",
                            Width = "18.5rem",
                        },
                        new MColumn()
                        {
                            Field = "branchName",
                            Header = "Chi nhánh",
                            SortField = "BranchName",
                            Width = "7rem",
                        },
                        new MColumn()
                        {
                            Field = "hasSlide",
                            Header = "Đã chụp",
                            SortField = "HasSlide",
                            Width = "7rem",
                        },
                        new MColumn()
                        {
                            Field = "hasConclusion",
                            Header = "Đã đọc",
                            SortField = "HasConclusion",
                            Width = "7rem",
                        },
                        new MColumn()
                        {
                            Field = "isApprove",
                            Header = "Đã duyệt",
                            SortField = "IsApprove",
                            Width = "7rem",
                        },
                        new MColumn()
                        {
                            Field = "isPrint",
                            Header = "Đã in",
                            SortField = "IsPrint",
                            Width = "7rem",
                        },
                        new MColumn()
                        {
                            Field = "csStatus",
                            Header = "Trạng thái CK",
                            SortField = "CsStatus",
                            Width = "7rem",
                        },

                    }
                };
                // Reassigning item has no effect later, because the CaseStudy step uses its own
                // filter and variable.
                item = column;
                // A single InsertOne with no transaction; if it throws, the CaseStudy seed below
                // does not run in this call.
                collection.InsertOne(item);
            }

            // The same Type-only check as above, this time for the CaseStudy grid, and it runs
            // whether or not the ReceiveSlide seed was inserted.
            filter = Builders<GridColumn>.Filter.Eq(en => en.Type, GridType.CaseStudy);
            var itemCs = collection.Find(filter).FirstOrDefault();

            // An existing CaseStudy layout is left as it stands; only a missing one is created.
            if (itemCs == null)
            {
                // This layout keeps the 13 shared columns in a different order and with wider
                // widths, such as 15.93rem for patientsName, and adds five order columns.
                var column = new GridColumn()
                {
                    Type = GridType.CaseStudy,
                    IsDeleted = false,
                    Columns = new List<MColumn>()
                    {
                        new MColumn()
                        {
                            // Column keys match the ReceiveSlide grid where they overlap, so the
                            // same field names serve both grids.
                            Field = "state",
                            Header = "Trạng thái",
                            SortField = "State",
                            Width = "12rem",
                        },
                        new MColumn()
                        {
                            Field = "patientsName",
                            Header = "Tên bệnh nhân",
                            SortField = "PatientsName",
                            Width = "15.93rem",
                        },
                        new MColumn()
                        {
                            Field = "createdTime",
                            Header = "Ngày lấy mẫu",
                            SortField = "CreatedTime",
                            Width = "19.79rem",
                        },
                        new MColumn()
                        {
                            Field = "sourceHospital",
                            Header = "Nơi gửi mẫu",
                            SortField = "SourceHospital",
                            Width = "23.79rem",
                        },
                        new MColumn()
                        {
                            Field = "bodyPart",
                            Header = "Vị trí lấy mẫu",
                            SortField = "BodyPart",
                            Width = "10rem",
                        },
                        new MColumn()
                        {
                            Field = "patientCode",
                            Header = "Mã bệnh nhân",
                            SortField = "PatientCode",
                            Width = "10rem",
                        },
                        new MColumn()
                        {
                            Field = "specimensCode",
                            Header = "Mã bệnh phẩm",
                            SortField = "SpecimensCode",
                            Width = "10rem",
                        },
                        new MColumn()
                        {
                            Field = "conclusion",
                            Header = "Kết luận",
                            SortField = "Conclusion",
                            Width = "18rem",
                        },
                        new MColumn()
                        {
                            Field = "slideCount",
                            Header = "Số lam kính",
                            SortField = "SlideCount",
                            Width = "8.5rem",
                        },
                        new MColumn()
                        {
                            Field = "createdDate",
                            Header = "Ngày tạo",
                            SortField = "CreatedTime",
                            Width = "13.79rem",
                        },
                        new MColumn()
                        {
                            Field = "clinicalDiagnosis",
                            Header = "Chẩn đoán",
                            SortField = "ClinicalDiagnosis",
                            Width = "15rem",
                        },
                        new MColumn()
                        {
                            Field = "requestTypeLabel",
                            Header = "Loại yêu cầu",
                            SortField = "RequestTypeLabel",
                            Width = "10rem",
                        },
                        new MColumn()
                        {
                            Field = "csStatus",
                            Header = "Trạng thái CK",
                            SortField = "CsStatus",
                            Width = "7rem",
                        },

                        new MColumn()
                        {
                            Field = "obrCode",
                            Header = "Mã chỉ định",
                            SortField = "OBRCode",
                            Width = "7rem",
                        },
                        new MColumn()
                        {
                            Field = "modalityTime",
                            Header = "Thời gian tạo chỉ định",
                            SortField = "ModalityTime",
                            Width = "15rem",
                        },
                        new MColumn()
                        {
                            Field = "orderTypeName",
                            Header = "Loại chỉ định",
                            SortField = "OrderTypeName",
                            Width = "15rem",
                        },
                        new MColumn()
                        {
                            Field = "estimateDate",
                            Header = "Thời gian dự kiến HT",
                            SortField = "EstimateDate",
                            Width = "15rem",
                        },
                        new MColumn()
                        {
                            Field = "pathologyTechnique",
                            Header = "Phương pháp",
                            SortField = "PathologyTechnique",
                            Width = "15rem",
                        },

                    }
                };
                itemCs = column;
                // This is the second insert of this migration; together with the first, each grid
                // type ends up with at most one seeded document from this code.
                collection.InsertOne(itemCs);
            }
        }
    }

    /// <summary>
    /// Fills CaseStudy.SlideCount for case studies that lack the field, by counting their slides in
    /// the Slides collection.
    /// </summary>
    internal class _20241112161700_MigrateFromMVC_UpdateSlideCount : MongoDBMigrations.IMigration
    {
        /// <summary>
        /// Version 2.0.3 comes after the grid seed at 2.0.2.
        /// </summary>
        public MongoDBMigrations.Version Version => new MongoDBMigrations.Version(2, 0, 3);

        public string Name => "Migrate from MVC: Update slideCount in CaseStudy";

        /// <summary>
        /// Down is empty, so the SlideCount values written by Up remain after a rollback.
        /// </summary>
        public void Down(IMongoDatabase database)
        {
        }

        public void Up(IMongoDatabase database)
        {
            // The case-study and slide collections are named after their model types, "CaseStudy"
            // and "Slides".
            var collection = database.GetCollection<CaseStudy>(typeof(CaseStudy).Name);
            var slideColl = database.GetCollection<Slides>(typeof(Slides).Name);

            FilterDefinition<CaseStudy> filter;

            // Exists(false) matches only documents where SlideCount is absent; a document holding
            // SlideCount as null or 0 is not matched and is left alone.
            filter = Builders<CaseStudy>.Filter.Exists(en => en.SlideCount, false);

            // ToList loads every match into memory before any update, so the writes in the loop do
            // not affect which documents are visited.
            var list = collection.Find(filter).ToList();
            // One count query and at most one update per case study, so the cost grows with the
            // number of unmatched case studies.
            foreach (var item in list)
            {
                // A slide counts only if its CaseStudyId equals this case study's Id and its State
                // is 4.
                var slideFilter = Builders<Slides>.Filter.And(Builders<Slides>.Filter.Eq(en => en.CaseStudyId, item.Id), Builders<Slides>.Filter.Eq(en => en.State, 4));
                // CountDocuments runs a server-side count for each case study. For example, three
                // slides with State 4 give count 3, which is then stored.
                var count = slideColl.CountDocuments(slideFilter);

                // A count of 0 writes nothing, so the field stays absent and that case study is
                // counted again if Up runs again.
                if (count > 0)
                {
                    // Updates by Id, touching only this case study and setting only SlideCount,
                    // without replacing the rest of the document.
                    collection.UpdateOne(Builders<CaseStudy>.Filter.Eq(en => en.Id, item.Id), Builders<CaseStudy>.Update.Set(en => en.SlideCount, count));
                }
            }
        }
    }

    /// <summary>
    /// Seeds a 12-column grid layout for MainHistoPathology, using the same check-then-insert
    /// pattern as the 2.0.2 migration.
    /// </summary>
    internal class _20241127093000_InitGridColumns_Pathology : MongoDBMigrations.IMigration
    {
        /// <summary>
        /// Version 2.0.4 is the last of the three migrations in this file.
        /// </summary>
        public MongoDBMigrations.Version Version => new MongoDBMigrations.Version(2, 0, 4);

        /// <summary>
        /// Unlike the other two names, this one has no "Migrate from MVC" prefix.
        /// </summary>
        public string Name => "init data in GridColumn for MainHistoPathology";

        /// <summary>
        /// Down is empty, so the seeded MainHistoPathology document remains after a rollback.
        /// </summary>
        public void Down(IMongoDatabase database)
        {
        }

        public void Up(IMongoDatabase database)
        {
            // The same "GridColumn" collection as the 2.0.2 seed; documents are told apart only by
            // their Type field.
            var collection = database.GetCollection<GridColumn>(typeof(GridColumn).Name);
            FilterDefinition<GridColumn> filter;

            // As before, the filter ignores IsDeleted, so any existing MainHistoPathology
            // document, deleted or not, stops the seed.
            filter = Builders<GridColumn>.Filter.Eq(en => en.Type, GridType.MainHistoPathology);
            var item = collection.Find(filter).FirstOrDefault();

            // A null result means no layout of this type exists yet, so one is created; otherwise
            // the existing one is kept.
            if (item == null)
            {
                // The list starts with patientCode, and its column set differs from the CaseStudy
                // grid: it has specimenExpectedDate and currentUserFullname, and csStatus here is
                // 12rem wide.
                var column = new GridColumn()
                {
                    Type = GridType.MainHistoPathology,
                    IsDeleted = false,
                    Columns = new List<MColumn>()
                    {
                        new MColumn()
                        {
                            // The entries follow the same pattern of Field, Header, SortField and
                            // Width in rem units as the two grids seeded at 2.0.2.
                            Field = "patientCode",
                            Header = "Mã bệnh nhân",
                            SortField = "PatientCode",
                            Width = "10rem",
                        },
                        new MColumn()
                        {
                            Field = "patientsName",
                            Header = "Tên bệnh nhân",
                            SortField = "PatientsName",
                            Width = "15.93rem",
                        },
                        new MColumn()
                        {
                            Field = "obrCode",
                            Header = "Mã chỉ định",
                            SortField = "OBRCode",
                            Width = "7rem",
                        },
                        new MColumn()
                        {
                            Field = "clinicalDiagnosis",
                            Header = "Chẩn đoán",
                            SortField = "ClinicalDiagnosis",
                            Width = "15rem",
                        },
                        new MColumn()
                        {
                            Field = "orderTypeName",
                            Header = "Chỉ định",
                            SortField = "OrderTypeName",
                            Width = "15rem",
                        },
                        new MColumn()
                        {
                            Field = "pathologyTechnique",
                            Header = "Phương pháp",
                            SortField = "PathologyTechnique",
                            Width = "15rem",
                        },
                        new MColumn()
                        {
                            Field = "slideCount",
                            Header = "Số lam kính",
                            SortField = "SlideCount",
                            Width = "8.5rem",
                        },
                        new MColumn()
                        {
                            Field = "modalityTime",
                            Header = "Thời gian tạo chỉ định",
                            SortField = "ModalityTime",
                            Width = "15rem",
                        },
                        new MColumn()
                        {
                            Field = "csStatus",
                            Header = "Trạng thái ca",
                            SortField = "CsStatus",
                            Width = "12rem",
                        },
                        new MColumn()
                        {
                            Field = "specimenExpectedDate",
                            Header = "Thời gian dự kiến HT",
                            SortField = "SpecimenExpectedDate",
                            Width = "15rem",
                        },
                        new MColumn()
                        {
                            Field = "currentUserFullname",
                            Header = "Người thực hiện",
                            SortField = "CurrentUserFullname",
                            Width = "15rem",
                        },
                        new MColumn()
                        {
                            Field = "conclusion",
                            Header = "Kết luận",
                            SortField = "Conclusion",
                            Width = "18rem",
                        },
                    }
                };
                item = column;
                // A single insert, so after a successful run exactly one MainHistoPathology
                // document exists if none existed before.
                collection.InsertOne(item);
            }

        }
    }
}
