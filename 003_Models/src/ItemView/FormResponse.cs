/*
 * Holds the fields of a form as shown in a list. The MForm constructor copies them, and
 * FormDetailReponse reuses it through its base call.
 */
using System;
using static Utilities.Constants;

namespace Models.ItemView
{
    /// <summary>
    /// A form as listed.
    /// </summary>
    public class FormResponse
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public SpecimensType SpecimensType { get; set; }
        public string Priority { get; set; }
        public FormType FormType { get; set; }
        public string CreatorName { get; set; }
        public DateTime CreatedDate { get; set; }

        public FormResponse()
        {
        }

        /// <summary>
        /// Copies field by field with no null check, so passing a null form throws
        /// NullReferenceException.
        /// </summary>
        public FormResponse(MForm form)
        {
            Id = form.Id;
            Name = form.Name;
            SpecimensType = form.SpecimensType;
            Priority = form.Priority;
            FormType = form.FormType;
            CreatorName = form.CreatorName;
            CreatedDate = form.CreatedDate;
        }
    }
}
