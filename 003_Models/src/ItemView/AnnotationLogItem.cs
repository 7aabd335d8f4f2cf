using System;
using static Utilities.Constants;

namespace Models.ItemView
{
    /// <summary>
    /// One logged action on an annotation of a slide: who, what and when.
    /// </summary>
    public class AnnotationLogItem
    {
        public string Username { get; set; }
        public string Info { get; set; }
        public LogType LogType { get; set; }
        public string AnnotationId { get; set; }
        public DateTime Time { get; set; }
    }
}
