namespace Models.ItemView
{
    /// <summary>
    /// A case study with its patient's details, as shown through a share link.
    /// </summary>
    public class CaseStudyInfoItem
    {
        public string PatientId { get; set; }
        public string PatientsName { get; set; }
        public string PatientCode { get; set; }
        public string CMND { get; set; }
    }
}
