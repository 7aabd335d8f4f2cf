/*
 * Mongo migration, version 2.0.6, that replaces the active grid layout for the MainHistoPathology
 * grid type. It marks every non-deleted GridColumn document of that type as deleted, then inserts
 * a new document with fourteen columns. Down does nothing, so stepping back leaves the new layout
 * active and the older ones marked deleted.
 */
using Models;
using MongoDB.Driver;
using MongoDBMigrations;
using System.Collections.Generic;
using Utilities;

namespace DPSApi.Migrations
{
    internal class _20241210093000_UpdateGridColumns_MainHistoPathology : IMigration
    {
        /// <summary>
        /// The migration runner identifies and orders this migration by this Version.
        /// </summary>
        public Version Version => new Version(2, 0, 6);

        public string Name => "update data in GridColumn for MainHistoPathology";
        /// <summary>
        /// Left empty, so rolling back neither restores the old layout nor removes the inserted
        /// one.
        /// </summary>
        public void Down(IMongoDatabase database)
        {

        }

        public void Up(IMongoDatabase database)
        {
            var coll = database.GetCollection<GridColumn>("GridColumn");
            var filter = Builders<GridColumn>.Filter.Eq(en => en.Type, Constants.GridType.MainHistoPathology) & Builders<GridColumn>.Filter.Eq(en => en.IsDeleted, false);
            // FirstOrDefault only tests whether any active layout exists. UpdateMany then retires
            // all matching documents, so several active layouts are all marked deleted together.
            var gridColumn = coll.Find(filter).FirstOrDefault();

            if (gridColumn != null)
            {
                // A soft delete: old documents stay in the collection with IsDeleted set to true.
                var update = Builders<GridColumn>.Update.Set(en => en.IsDeleted, true);
                coll.UpdateMany(filter, update);
            }

            // The insert runs whether or not an old layout was found, so a database with no layout
            // for this type still ends up with one. The two writes are separate, so a failed
            // insert leaves no active layout of this type.
            gridColumn = new GridColumn
            {
                Type = Constants.GridType.MainHistoPathology,
                IsDeleted = false,
                Columns = new List<MColumn>()
                {
                    new MColumn
                    {
                        // Each column pairs a camelCase Field with a PascalCase SortField, such as
                        // obrCode with OBRCode. Header holds the Vietnamese display text, and
                        // Width is a CSS rem string. The columns are stored in list order.
                        Field = "patientCode",
                        Header = "Mã bệnh nhân",
                        SortField = "PatientCode",
                        Width = "10rem",
                    },

                    new MColumn
                    {
                        Field = "patientsName",
                        Header = "Tên bệnh nhân",
                        SortField = "PatientsName",
                        Width = "15.93rem",
                    },

                    new MColumn
                    {
                        Field = "obrCode",
                        Header = "Mã chỉ định",
                        SortField = "OBRCode",
                        Width = "7rem",
                    },

                    new MColumn
                    {
                        Field = "orderTypeName",
                        Header = "Dịch vụ",
                        SortField = "OrderTypeName",
                        Width = "15rem",
                    },

                    new MColumn
                    {
                        Field = "pathologyTechnique",
                        Header = "Phương pháp",
                        SortField = "PathologyTechnique",
                        Width = "15rem",
                    },

                    new MColumn
                    {
                        Field = "modalityTime",
                        Header = "Thời gian tạo chỉ định",
                        SortField = "ModalityTime",
                        Width = "15rem",
                    },

                    new MColumn
                    {
                        Field = "specimenExpectedDate",
                        Header = "Thời gian dự kiến HT",
                        SortField = "SpecimenExpectedDate",
                        Width = "15rem",
                    },

                    new MColumn
                    {
                        Field = "csStatus",
                        Header = "Trạng thái ca",
                        SortField = "CsStatus",
                        Width = "12rem",
                    },

                    new MColumn
                    {
                        Field = "clinicalDiagnosis",
                        Header = "Chẩn đoán",
                        SortField = "ClinicalDiagnosis",
                        Width = "15rem",
                    },

                    new MColumn
                    {
                        Field = "bodyPart",
                        Header = "Vị trí lấy BP",
                        SortField = "BodyPart",
                        Width = "12.36rem",
                    },

                    new MColumn
                    {
                        Field = "specimensSentDate",
                        Header = "Thời gian nhận mẫu",
                        SortField = "SpecimensSentDate",
                        Width = "15rem",
                    },

                    new MColumn
                    {
                        Field = "specimensCode",
                        Header = "Mã bệnh phẩm",
                        SortField = "SpecimensCode",
                        Width = "15rem",
                    },

                    new MColumn
                    {
                        Field = "currentUserFullname",
                        Header = "Người thực hiện",
                        SortField = "CurrentUserFullname",
                        Width = "15rem",
                    },


                    new MColumn
                    {
                        Field = "visitCode",
                        Header = "Mã hồ sơ",
                        SortField = "VisitCode",
                        Width = "12rem",
                    },
                },

            };

            // Running Up again retires this document and inserts an identical new one.
            coll.InsertOne(gridColumn);
        }
    }
}
