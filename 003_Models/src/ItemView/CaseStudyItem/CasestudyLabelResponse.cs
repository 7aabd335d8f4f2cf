namespace Models.ItemView.CaseStudyItem
{
    /// <summary>
    /// What a slide label prints: the case and patient codes and up to ten slide codes, set by
    /// name as SlideLabel1 to SlideLabel10.
    /// </summary>
    public class CasestudyLabelResponse
    {
        public string SpecimensCode { get; set; }
        public string OBRCode { get; set; }
        public string PatientName { get; set; }
        public string PatientCode { get; set; }
        public string SlideLabel1 { get; set; }
        public string SlideLabel2 { get; set; }
        public string SlideLabel3 { get; set; }
        public string SlideLabel4 { get; set; }
        public string SlideLabel5 { get; set; }
        public string SlideLabel6 { get; set; }
        public string SlideLabel7 { get; set; }
        public string SlideLabel8 { get; set; }
        public string SlideLabel9 { get; set; }
        public string SlideLabel10 { get; set; }

        public CasestudyLabelResponse()
        {
        }

        public CasestudyLabelResponse(CaseStudy caseStudy, Patient patient)
        {
            SpecimensCode = caseStudy.SpecimensCode;
            OBRCode = caseStudy.OBRCode;
            PatientName = patient.PatientsName;
            PatientCode = patient.PatientCode;
        }
    }
}
