/*
 * Report templates: listing, export, child lookups, custom per-user templates, name validation and
 * bulk update.
 */
using Models;
using System.Collections.Generic;
using Utilities;

namespace Repository.IRepository
{
    public interface ITemplateRepository : IRepository<Template>
    {
        List<TemplateItem> GetAllTemPlate();

        int AddCustomTemplate(TemplateCustom templateCustom);

        List<TemplateCustom> GetListTemplateByUserId(string userId);

        TemplateCustom GetCustomTemplate(string templateId);

        int UpdateCustomTemplate(TemplateCustom template);

        List<TemplateItem> GetAllTemplateName();

        bool CheckHasChild(string objectId);

        /// <summary>
        /// Compares a parent id with an input list and returns an int.
        /// </summary>
        int CompareTemplate(string parentId, List<TemplateItem> listInput);

        List<TemplateItem> GetAllTemPlateExport();
        /// <summary>
        /// Takes a Template and an int, and returns TemplateItem children for export.
        /// </summary>
        List<TemplateItem> GetChildExport(Template template, int i);

        List<TemplateItem> UpdateAll(List<TemplateItem> templates);

        /// <summary>
        /// Checks a name against two ids and returns an int rather than a bool.
        /// </summary>
        int CheckValidName(string PID, string TID, string templateName);
        Template GetByCode(string code, string TID);
    }
}
