/*
 * Pairs a type string with the patient record it matched.
 */
namespace Models
{
    public class CheckPatient
    {
        public string Type { get; set; }
        public Patient DuplicatePatient { get; set; }
    }
}
