/*
 * Extends the form listing with the form's layout. The constructor lets the base copy the list
 * fields, then copies the elements, panels, pages and observation type ids from the same form.
 */
using System.Collections.Generic;
using Models.Request;

namespace Models.ItemView
{
    /// <summary>
    /// A form with its layout and the observation types it uses.
    /// </summary>
    public class FormDetailReponse : FormResponse
    {
        public string Elements { get; set; }
        public string Panels { get; set; }
        public List<PageForm> Pages { get; set; }
        public List<string> otIds { get; set; }
        public List<ObservationType> observationTypes { get; set; }

        public FormDetailReponse()
        {
        }

        /// <summary>
        /// observationTypes is not set here, so it stays null until it is assigned afterward.
        /// </summary>
        public FormDetailReponse(MForm form) : base(form)
        {
            Elements = form.Elements;
            Panels = form.Panels;
            Pages = form.Pages;
            otIds = form.otIds;
        }
    }
}
