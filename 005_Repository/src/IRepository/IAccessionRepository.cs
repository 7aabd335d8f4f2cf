/*
 * Turns one accessioning request into a Patient, a CaseStudy and a Specimen, each with an out
 * flag. ExcuteDB then takes all three objects and all three flags together, so the mapping calls
 * come first and their flags can be passed straight in.
 */
using Models;
using Models.Request.Specimen;
using Utilities;

namespace Repository.IRepository
{
    public interface IAccessionRepository
    {
        Patient MapPatientFromRequest(AccessingSpecimenRequest request, out bool isAvailPatient);
        CaseStudy MapCaseStudyFromRequest(AccessingSpecimenRequest request, Constants.CASESTUDY_STATUS status, string userId, string userName, out bool isAvailCaseStudy);
        Specimen MapSpecimenFromRequest(AccessingSpecimenRequest request, Constants.CASESTUDY_STATUS status, string userId, string userName, out bool isAvailSpecimen);

        void ExcuteDB(AccessingSpecimenRequest request, CaseStudy caseStudy, Specimen specimen, Patient patient,
                bool isAvailStudy, bool isAvailSpecimen, bool isAvailPatient);

    }
}
