/*
 * Holds a node in a tree of report templates, with its own report text and a list of child nodes.
 */
using System.Collections.Generic;

namespace Models
{
    public class TemplateItem
    {
        public string TemplateId { get; set; }
        public string TemplateName { get; set; }
        public string TemplateExtName { get; set; }
        public bool HasChild { get; set; }
        public string ParentName { get; set; }
        public string ParentId { get; set; }
        public string MicrobodyDescribe { get; set; }
        /// <summary>
        /// IsTemplate is true unless a caller clears it.
        /// </summary>
        public bool IsTemplate { get; set; } = true;
        public string Code { get; set; }
        public string Diagnose { get; set; }
        public string Discuss { get; set; }
        public string Recommendation { get; set; }
        public string Consultaion { get; set; }
        /// <summary>
        /// Child is not created by either constructor, so it stays null until assigned.
        /// </summary>
        public List<TemplateItem> Child { get; set; }
        /// <summary>
        /// Builds a node with only a name; TemplateId is left null.
        /// </summary>
        public TemplateItem(string name)
        {
            TemplateId = null;
            TemplateName = name;
        }

        public TemplateItem()
        {

        }
    }
}
