/*
 * Describes a form to save: its id, priority, specimen and form type, a name, layout text in
 * Panels and Elements, a size for each page, and a list of otIds.
 */
using System.Collections.Generic;
using static Utilities.Constants;

namespace Models.Request
{
    public class FormRequest
    {
        public string Id { get; set; }
        public string Priority { get; set; }
        public SpecimensType SpecimensType { get; set; }
        /// <summary>
        /// FormType is Main whenever the incoming data leaves it out.
        /// </summary>
        public FormType FormType { get; set; } = FormType.Main;
        public string Name { get; set; }
        public string Panels { get; set; }
        public string Elements { get; set; }
        public List<PageForm> Pages { get; set; }
        public List<string> otIds { get; set; }
    }

    public class PageForm
    {
        public int Order { get; set; }
        /// <summary>
        /// Width and Height are strings, so whatever format the client sends is passed on unparsed.
        /// </summary>
        public string Width { get; set; }
        public string Height { get; set; }
    }
}
