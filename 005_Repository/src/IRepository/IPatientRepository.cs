/*
 * Patients searched by name with take and skip, looked up by CMND or by code, and checked for
 * existing matches.
 */
using Models;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface IPatientRepository : IRepository<Patient>
    {
        List<Patient> SearchByName(string name, int take, int skip);
        Patient GetPatientByCMND(string CMND);
        /// <summary>
        /// Each of the three checks defaults to true, so a call that passes only the patient asks
        /// for all three.
        /// </summary>
        List<CheckPatient> CheckExistPaient(Patient patient, bool checkCMND = true, bool checkNameDOB = true, bool checkCode = true);
        /// <summary>
        /// The year is nullable, so a caller can pass null.
        /// </summary>
        Patient GetByCodeAndYob(string PatientCode, int? PatientYOB);
        List<Patient> GetByCode(string PatientCode);
    }
}
