/*
 * Contract for HL7 results: updating a result, building an ORU^R01 message from case study, report
 * and patient, and processing an ACK string.
 */
using Models;

namespace DPSApi.Helpers
{
    public interface IHL7HelperService
    {
        void UpdateResult(CaseStudy casestudy, Report report, Patient patient);
        string GenerateORUR01(CaseStudy casestudy, Report report, Patient patient);
        void ProcessACKR01(string ack);
    }
}
