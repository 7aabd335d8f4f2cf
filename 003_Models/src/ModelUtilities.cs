namespace Models
{
    /// <summary>
    /// Display text for stored codes, with the same labels as the records' own GetString methods.
    /// </summary>
    public static class ModelUtilities
    {
        public static string ReportState(int state)
        {
            return new Report { State = state }.GetStringState();
        }

        public static string RequestType(string requestType)
        {
            return new CaseStudy { RequestType = requestType }.GetStringRequestType();
        }

        public static string PatientType(string patientType)
        {
            return new Patient { PatientType = patientType }.GetStringPatientType();
        }
    }
}
