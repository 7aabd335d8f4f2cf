/*
 * Describes an uploaded file: its id, case study, name, directory, size as a long, patient name,
 * integer state, optional machine type and last change time.
 */
using System;

namespace Models.ItemView
{
    public class UploadedItem
    {
        public string Id { get; set; }
        public string CaseStudyId { get; set; }
        public string FileName { get; set; }
        public string FileDirectory { get; set; }
        public long FileSize { get; set; }
        public string PatientName { get; set; }
        public int State { get; set; }
        /// <summary>
        /// Nullable, so an unknown machine type stays distinct from 0.
        /// </summary>
        public int? MachineType { get; set; }
        public DateTime ModifiedDate { get; set; }
        public UploadedItem()
        {
        }
    }
}
