using System;

namespace Models.ItemView
{
    /// <summary>
    /// A patient with the date and conclusion of their latest case study.
    /// </summary>
    public class PatientResponse : Patient
    {
        public DateTime? LastVistDate { get; set; }
        public string Conclusion { get; set; }
    }
}
