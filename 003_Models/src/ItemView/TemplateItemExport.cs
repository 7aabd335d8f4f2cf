/*
 * Export shape for a template node: its id and name, its parent's id and name, a child flag, five
 * text sections and a list of child template items.
 */
using System.Collections.Generic;

namespace Models.ItemView
{
    public class TemplateItemExport
    {
        public string Id { get; set; }
        public string TemplateName { get; set; }
        public bool HasChild { get; set; }
        public string ParentName { get; set; }
        public string ParentId { get; set; }
        public string MicrobodyDescrible { get; set; }
        public string Diagnose { get; set; }
        public string Discuss { get; set; }
        public string Recommendation { get; set; }
        public string Consultaion { get; set; }
        /// <summary>
        /// The constructor does not set this, so it stays null until assigned.
        /// </summary>
        public List<TemplateItem> Child { get; set; }

        public TemplateItemExport()
        {
        }
    }
}
