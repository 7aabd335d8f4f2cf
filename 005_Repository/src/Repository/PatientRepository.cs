/*
 * Stores and searches Patient documents. Add and UpdateAsync both fill PatientsUnsignedName from
 * PatientsName before writing, and SearchByName depends on that field. CheckExistPaient combines
 * the CMND, name-plus-YOB and code queries into one list of possible duplicates. UpdateAsync also
 * copies the patient's code and names onto that patient's CaseStudy documents inside one session
 * transaction.
 */
using Models;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using Repository.IRepository;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;
using Utilities;

namespace Repository.Repository
{
    public class PatientRepository : GenericRepository<Patient>, IPatientRepository
    {
        private readonly IDatabaseContext _context;
        public PatientRepository(IDatabaseContext context) : base(context)
        {
            _context = context;
        }

        /// <summary>
        /// Reads MongoConnectionString and MongoDatabase from app settings; if either key is
        /// missing, ToString throws.
        /// </summary>
        public PatientRepository()
        {
            _context = new DatabaseContext(ConfigurationManager.AppSettings["MongoConnectionString"].ToString(), ConfigurationManager.AppSettings["MongoDatabase"].ToString());
            Database = _context.Database;
            DbSet = Database.GetCollection<Patient>(typeof(Patient).Name);
        }
        public List<Patient> CheckCMND(string CMND)
        {
            return GetQueryable().Where(pt => pt.CMND == CMND).ToList();
        }

        public List<Patient> CheckPatientCode(string PatientCode)
        {
            return GetQueryable().Where(pt => pt.PatientCode == PatientCode).ToList();
        }

        /// <summary>
        /// Name comparison is exact and case-sensitive, so it matches only the same spelling with
        /// the same YOB.
        /// </summary>
        public List<Patient> CheckValidNameDOB(string patientName, int YOB)
        {
            return GetQueryable().Where(pt => pt.PatientsName == patientName && pt.YOB == YOB).ToList();
        }

        public Patient GetPatientByCMND(string CMND)
        {
            return GetQueryable().Where(p => p.CMND == CMND).FirstOrDefault();
        }

        /// <summary>
        /// The upper-cased ConvertToUnSign form of the name is stored with the patient so that
        /// SearchByName can match it.
        /// </summary>
        public override Patient Add(Patient obj)
        {
            obj.PatientsUnsignedName = Utilities.Utilities.ConvertToUnSign(obj.PatientsName).ToUpper();

            return base.Add(obj);
        }


        /// <summary>
        /// The checks run in a fixed order, CMND, then name with YOB, then code, and later checks
        /// skip any patient already in the list by Id. For example, a patient matched by both CMND
        /// and code appears once, with the CMND label. The CMND check adds nothing when the given
        /// CMND is empty, but the other two checks still run on empty values.
        /// </summary>
        public List<CheckPatient> CheckExistPaient(Patient patient, bool checkCMND = true, bool checkNameDOB = true, bool checkCode = true)
        {
            var lstResult = new List<CheckPatient>();

            //Kiểm tra CMND
            if (checkCMND)
            {
                var ptsCMND = CheckCMND(patient.CMND);
                if (!string.IsNullOrEmpty(patient.CMND) && ptsCMND != null && ptsCMND.Count > 0)
                {
                    foreach (var pt in ptsCMND)
                    {
                        var checkPatient = new CheckPatient();
                        checkPatient.Type = "CMND";
                        checkPatient.DuplicatePatient = pt;
                        lstResult.Add(checkPatient);
                    }
                }
            }

            //Kiểm tra Tên và năm sinh
            if (checkNameDOB)
            {
                //Kiểm tra bệnh nhân theo tên và ngày sinh
                var ptsByYOB = CheckValidNameDOB(patient.PatientsName, patient.YOB);
                if (ptsByYOB != null && ptsByYOB.Count > 0)
                {
                    foreach (var pt in ptsByYOB)
                    {
                        if (lstResult.AsQueryable().Where(cp => cp.DuplicatePatient.Id == pt.Id).Count() == 0)
                        {
                            var checkPatient = new CheckPatient();
                            checkPatient.Type = "Tên và năm sinh";
                            checkPatient.DuplicatePatient = pt;
                            lstResult.Add(checkPatient);
                        }
                    }
                }
            }

            //Kiểm tra Code
            if (checkCode)
            {
                var ptsByCode = CheckPatientCode(patient.PatientCode);
                if (ptsByCode != null && ptsByCode.Count > 0)
                {
                    foreach (var pt in ptsByCode)
                    {
                        if (lstResult.AsQueryable().Where(cp => cp.DuplicatePatient.Id == pt.Id).Count() == 0)
                        {
                            var checkPatient = new CheckPatient();
                            checkPatient.Type = "Mã bệnh nhân";
                            checkPatient.DuplicatePatient = pt;
                            lstResult.Add(checkPatient);
                        }
                    }
                }
            }
            return lstResult;
        }

        /// <summary>
        /// One term is matched against the upper-cased name, the unsigned name and the code, with
        /// results ordered oldest CreatedDate first. With skip 20 and take 10 it returns the 21st
        /// to 30th matches.
        /// </summary>
        public List<Patient> SearchByName(string name, int take, int skip)
        {
            var upperName = name.ToUpper();
            var unsignedName = Utilities.Utilities.ConvertToUnSign(name).ToUpper();
            return GetQueryable()
                .Where(t => t.PatientsName.ToUpper().Contains(upperName) || t.PatientsUnsignedName.ToUpper().Contains(unsignedName) || t.PatientCode.ToUpper().Contains(upperName))
                .OrderBy(t => t.CreatedDate)
                .Skip(skip)
                .Take(take)
                .ToList();
        }

        /// <summary>
        /// The patient replacement and the CaseStudy updates share one transaction, so if either
        /// write throws, the abort keeps both from being saved and the exception still reaches the
        /// caller. The replacement filters on the id argument, not on patient.Id.
        /// </summary>
        public async override Task<Patient> UpdateAsync(string id, Patient patient)
        {
            patient.PatientsUnsignedName = Utilities.Utilities.ConvertToUnSign(patient.PatientsName).ToUpper();

            using var session = _context.Client.StartSession();

            // Pocess using session
            try
            {
                // Start transaction
                session.StartTransaction();

                var caseStudyBuilder = Builders<CaseStudy>.Update
                    .Set(t => t.PatientCode, patient.PatientCode)
                    .Set(t => t.PatientName, patient.PatientsName)
                    .Set(t => t.PatientUnsignedName, patient.PatientsUnsignedName);
                // ModifiedDate is set to local time before the document is written, so the stored
                // copy includes it.
                patient.ModifiedDate = DateTime.Now;
                await DbSet.ReplaceOneAsync(session, Builders<Patient>.Filter.Eq(t => t.Id, id), patient);
                await _context.CaseStudys.UpdateManyAsync(session, t => t.PatientId == id, caseStudyBuilder);
                

                // Commit when all success
                session.CommitTransaction();
            }
            catch (Exception ex)
            {
                session.AbortTransaction();
                throw ex;
            }
            return patient;
        }

        /// <summary>
        /// The stored code is upper-cased but PatientCode is compared as given, so a mixed-case
        /// argument finds nothing. When there is no match, First throws and the catch returns null.
        /// </summary>
        public Patient GetByCodeAndYob(string PatientCode, int? PatientYOB)
        {
            try
            {
                return GetQueryable().Where(t => t.PatientCode.ToUpper() == PatientCode && t.YOB == PatientYOB).First();
            }
            catch (Exception)
            {
                return null;
            }    
        }

        public List<Patient> GetByCode(string PatientCode)
        {
            // Upper-casing both sides makes the match exact but case-insensitive; a null code
            // throws here.
            PatientCode = PatientCode.ToUpper();
            return GetQueryable().Where(t => t.PatientCode.ToUpper() == PatientCode).ToList();
        }
    }
}
