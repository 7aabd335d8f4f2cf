/*
 * Manages pathology text templates stored as a tree, where each Template points to its parent
 * through ParentId. The top-level nodes are enabled body parts, plus a "General" group keyed by
 * OBJECT_ID_EMPTY. GetAllTemPlate and GetAllTemPlateExport walk this tree with recursive queries
 * and build TemplateItem trees, and GetAllTemplateName flattens one into a list with "-- " depth
 * prefixes. CompareTemplate and CompareChildTemplate import a TemplateItem tree by matching names
 * under each parent and inserting whatever is missing, while UpdateAll reparents or inserts items
 * from an edited tree. Custom templates and GetTemplate use a second DatabaseContext built from
 * settings.
 */
using Microsoft.Extensions.Options;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using Models;
using Repository.IRepository;
using Utilities;
using log4net;
using System.Net;

namespace Repository.Repository
{
    public class TemplateRepository : GenericRepository<Template>, ITemplateRepository
    {
        /// <summary>
        /// Built in the constructor from AppSettings rather than taken from the injected context.
        /// TemplateCustoms and the direct Templates read in GetTemplate go through it; every other
        /// query uses the base repository.
        /// </summary>
        private readonly DatabaseContext _context;
        private readonly IBodyPartRepository _bodyPartRepository;
        private readonly ILog log = LogManager.GetLogger(typeof(TemplateRepository));
        public TemplateRepository(IOptions<AppSettings> setting, IDatabaseContext context,
                                            IBodyPartRepository bodyPartRepository)
                                            : base(context)
        {
            _context = new DatabaseContext(setting);
            _bodyPartRepository = bodyPartRepository;
        }
        /// <summary>
        /// Returns 1 when the inserted custom template has a non-empty Id after the insert,
        /// otherwise 0.
        /// </summary>
        public int AddCustomTemplate(TemplateCustom templateCustom)
        {
            _context.TemplateCustoms.InsertOne(templateCustom);
            if (templateCustom.Id != string.Empty)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Builds the full tree. A "General" node comes first and holds the templates whose
        /// ParentId is OBJECT_ID_EMPTY; after it comes one node per enabled body part, with its
        /// templates below. Group nodes have IsTemplate set to false. Every node costs one query
        /// for its children, so the number of queries grows with the number of templates.
        /// </summary>
        public List<TemplateItem> GetAllTemPlate()
        {
            List<TemplateItem> treeView = new List<TemplateItem>();
            List<BodyPart> listRoot = _bodyPartRepository.GetEnable();
            var bpGeneral = new TemplateItem();

            #region Tạo nhóm General
            bpGeneral.TemplateName = "General";
            bpGeneral.TemplateId = Constants.OBJECT_ID_EMPTY;
            bpGeneral.IsTemplate = false;
            bpGeneral.Child = GetBodyPartChild(Constants.OBJECT_ID_EMPTY, "General");
            treeView.Add(bpGeneral);
            #endregion
            foreach (BodyPart bodyPart in listRoot)
            {
                //GET BODY PART 
                TemplateItem item = new TemplateItem();
                item.TemplateName = bodyPart.Name;
                item.TemplateId = bodyPart.Id;
                item.IsTemplate = false;

                //GET CHILD OF BODY PART
                var templateChilds = GetBodyPartChild(bodyPart.Id, bodyPart.Name);
                item.Child = templateChilds;
                treeView.Add(item);
            }
            return treeView;
        }
        /// <summary>
        /// Flattens the tree depth-first into one list that starts with a placeholder item,
        /// followed by each group and then that group's descendants. GetChildName adds the "-- "
        /// prefixes to the descendants' TemplateName in place.
        /// </summary>
        public List<TemplateItem> GetAllTemplateName()
        {
            List<TemplateItem> templateAll = GetAllTemPlate();
            List<TemplateItem> templateItems = new List<TemplateItem>();
            TemplateItem chooseItem = new TemplateItem("-- Chọn nhóm --");
            templateItems.Add(chooseItem);
            for (int j = 0; j < templateAll.Count; j++)
            {
                string templateId = templateAll[j].TemplateId;
                templateItems.Add(templateAll[j]);
                // CheckHasChild runs its own query on the group's Id, separate from the Child list
                // already loaded, and only a group that has children in the database gets its
                // loaded Child list flattened.
                if (CheckHasChild(templateId))
                {
                    // Starting from 0, the first call raises depth to 1, so direct children get
                    // one "-- " and grandchildren get two.
                    int countChild = 0;
                    GetChildName(templateItems, templateAll[j], countChild);
                }
            }
            return templateItems;
        }

        /// <summary>
        /// Recurses through template.Child, and a null Child ends that branch.
        /// </summary>
        private void GetChildName(List<TemplateItem> templateItems, TemplateItem template, int depth)
        {
            if (template.Child != null)
            {
                depth++;

                for (int i = 0; i < template.Child.Count; i++)
                {
                    // Prefixes depth times, e.g. a third-level item at depth = 3 becomes "-- -- -- Name".
                    for (int j = 0; j < depth; j++)
                        template.Child[i].TemplateName = "-- " + template.Child[i].TemplateName;

                    templateItems.Add(template.Child[i]);
                    GetChildName(templateItems, template.Child[i], depth);
                }
            }
        }
        private List<TemplateItem> GetBodyPartChild(string id, string name)
        {
            // Top-level templates are sorted by name, while the deeper levels built by GetChild
            // keep the order the query returns.
            var foundTemplates = GetQueryable().Where(tem => tem.ParentId == id).OrderBy(t => t.TemplateName).ToList();
            List<TemplateItem> currentLevels = new List<TemplateItem>();
            // GetChild adds one before using this value, so -1 here makes direct children show
            // their parent's name with no prefix, grandchildren with one "-- ", and so on.
            int i = -1;
            foreach (Template template in foundTemplates)
            {
                //GET TEMPLATE_ITEM BODY PART
                TemplateItem tI = new TemplateItem();
                tI.TemplateName = template.TemplateName;
                tI.ParentName = name;
                tI.TemplateId = template.Id;
                tI.Code = template.Code;
                tI.ParentId = template.ParentId.ToString();

                //GET CHILD OF ITEM
                tI.Child = GetChild(template, i);
                // HasChild is set only when descendants exist; otherwise it keeps its default
                // value.
                if (tI.Child.Count > 0)
                {
                    tI.HasChild = true;
                }
                currentLevels.Add(tI);
            }
            return currentLevels;
        }

        /// <summary>
        /// Runs one query per template at each level, and the recursion ends at templates that have
        /// no children.
        /// </summary>
        public List<TemplateItem> GetChild(Template template, int i)
        {
            i++;
            List<TemplateItem> childLevels = new List<TemplateItem>();
            var foundTemplates = GetQueryable().Where(temp => temp.ParentId.Equals(template.Id)).ToList();

            foreach (Template childTem in foundTemplates)
            {
                TemplateItem tI = new TemplateItem();

                tI.TemplateName = childTem.TemplateName;
                tI.TemplateId = childTem.Id.ToString();
                tI.ParentName = template.TemplateName;
                for (int j = 0; j < i; j++)
                    tI.ParentName = "-- " + tI.ParentName;
                tI.ParentId = template.Id.ToString();
                tI.Code = childTem.Code;
                tI.Child = GetChild(childTem, i);
                if (tI.Child.Count > 0)
                {
                    tI.HasChild = true;
                }
                childLevels.Add(tI);
            }

            return childLevels;
        }

        /// <summary>
        /// Returns null when no custom template has this Id; deleted ones are not filtered out
        /// here, unlike in GetListTemplateByUserId.
        /// </summary>
        public TemplateCustom GetCustomTemplate(string templateId)
        {
            return _context.TemplateCustoms.AsQueryable().Where(t => t.Id.Equals(templateId)).FirstOrDefault();
        }

        public List<TemplateCustom> GetListTemplateByUserId(string userId)
        {
            return _context.TemplateCustoms.AsQueryable().Where(tc => tc.UserId.Equals(userId) && !tc.IsDeleted).ToList();
        }

        /// <summary>
        /// A deleted template counts as missing and gives null. The five text fields are
        /// HTML-decoded only on the returned object; the stored document is not changed.
        /// </summary>
        public Template GetTemplate(string templateId)
        {
            Template template = _context.Templates.AsQueryable()
                                        .Where(tmp => tmp.Id.Equals(templateId) && tmp.IsDeleted == false)
                                        .FirstOrDefault();
            if (template != null)
            {
                template.MicrobodyDescribe = WebUtility.HtmlDecode(template.MicrobodyDescribe);
                template.Recommendation = WebUtility.HtmlDecode(template.Recommendation);
                template.Consultation = WebUtility.HtmlDecode(template.Consultation);
                template.Diagnose = WebUtility.HtmlDecode(template.Diagnose);
                template.Discuss = WebUtility.HtmlDecode(template.Discuss);
                
            }
                return template;
        }

        /// <summary>
        /// Overwrites seven text fields of the custom template with this Id and leaves UserId and
        /// IsDeleted as stored. It returns 1 without checking whether any document matched.
        /// </summary>
        public int UpdateCustomTemplate(TemplateCustom template)
        {
            var updateTemplate = Builders<TemplateCustom>.Update
                .Set(t => t.MicrobodyDescribe, template.MicrobodyDescribe)
                .Set(t => t.Recommendation, template.Recommendation)
                .Set(t => t.Consultation, template.Consultation)
                .Set(t => t.Code, template.Code)
                .Set(t => t.TemplateName, template.TemplateName)
                .Set(t => t.Diagnose, template.Diagnose)
                .Set(t => t.Discuss, template.Discuss);

            _context.TemplateCustoms.UpdateOne(t => t.Id.Equals(template.Id), updateTemplate);
            return 1;
        }

        /// <summary>
        /// Loads all direct children of objectId only to test whether at least one exists.
        /// </summary>
        public bool CheckHasChild(string objectId)
        {
            var childTemplate = GetQueryable().Where(t => t.ParentId.Equals(objectId)).ToList();
            if (childTemplate == null || childTemplate.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Imports a tree whose top-level items are body parts. Each one is matched by name, or
        /// added as an enabled body part when none exists, and its children are then merged under
        /// that body part's Id. Processing stops at the first branch whose merge returns 0, and
        /// earlier branches stay written.
        /// </summary>
        public int CompareTemplate(string parentId, List<TemplateItem> listInput)
        {
            string bodyPartId = "";
            for (int j = 0; j < listInput.Count; j++)
            {
                BodyPart bodyPart = _bodyPartRepository.GetByName(listInput[j].TemplateName);
                if (bodyPart != null)
                {
                    bodyPartId = bodyPart.Id;
                }
                else
                {
                    BodyPart addBodyPart = new BodyPart();
                    addBodyPart.Name = listInput[j].TemplateName;
                    addBodyPart.Description = "";
                    addBodyPart.Disable = false;

                    addBodyPart = _bodyPartRepository.Add(addBodyPart);
                    bodyPartId = addBodyPart.Id;
                }

                if (CompareChildTemplate(bodyPartId, listInput[j].Child) == 0)
                {
                    return 0; // if failed insert, update
                }

            }
            return 1;
        }

        /// <summary>
        /// Finds a template by name under parentId or inserts it, then recurses through itself
        /// for its children.
        /// </summary>
        public int CompareChildTemplate(string parentId, List<TemplateItem> listInput)
        {
            string templateId = "";
            for (int j = 0; j < listInput.Count; j++)
            {
                if (!string.IsNullOrEmpty(parentId) || parentId == Constants.OBJECT_ID_EMPTY)
                {
                    //Check Template Name exited with same parent  
                    try
                    {
                        // Matching is by exact name under the same parent; if duplicates exist,
                        // the first one found is reused.
                        var foundTemplates = GetQueryable().Where(t => t.TemplateName.Equals(listInput[j].TemplateName)
                                                                    && t.ParentId == parentId)
                                                                    .ToList();
                        if (foundTemplates.Count > 0)
                        {//Template was existed
                            templateId = foundTemplates[0].Id;
                        }
                        else // == 0
                        {//Template not found
                            // TemplateExtName is cleared on the input item before conversion, and
                            // ConvertToTemplate copies the text fields and sets ParentId.
                            listInput[j].TemplateExtName = "";
                            Template insertTemplate = ConvertToTemplate(listInput[j], parentId);
                            Add(insertTemplate);
                            // The Id read from the inserted template becomes the parent for its
                            // children in the recursive call below.
                            templateId = insertTemplate.Id;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failing query or insert is logged and ends the whole import with 0,
                        // and templates written before the failure stay stored.
                        log.Fatal(ex);
                        return 0;
                    }

                    // Children of this template are matched or created under it the same way.
                    if (CompareChildTemplate(templateId, listInput[j].Child) == 0)
                    {
                        return 0; // if failed insert
                    }
                }
            }
            return 1;
        }


        /// <summary>
        /// Each top-level item's TemplateId, which is a body part Id or OBJECT_ID_EMPTY, becomes
        /// the parent of its children. The returned tree is rebuilt from the database after all
        /// changes are written.
        /// </summary>
        public List<TemplateItem> UpdateAll(List<TemplateItem> templates)
        {
            for (int i = 0; i < templates.Count; i++)
            {
                string PID = templates[i].TemplateId;
                UpdateChild(templates[i].Child, PID);
            }
            return GetAllTemPlate();
        }

        /// <summary>
        /// For an existing template only its placement changes: ParentId is set to PID, and no
        /// other field is copied from the item. A null list is skipped.
        /// </summary>
        public void UpdateChild(List<TemplateItem> templates, string PID)
        {
            if (templates != null)
            {
                for (int i = 0; i < templates.Count; i++)
                {
                    // New Insert
                    if (string.IsNullOrEmpty(templates[i].TemplateId) || templates[i].TemplateId == Constants.OBJECT_ID_EMPTY)
                    {
                        Template addTemp = ConvertToTemplate(templates[i], PID);
                        Add(addTemp);
                        // The new template's Id becomes the parent for the item's own children.
                        UpdateChild(templates[i].Child, addTemp.Id);
                    }
                    else
                    {// Update
                        // GetById returns null for a missing or deleted Id, and the assignment
                        // below would then throw. It keeps the stored text as is, unlike
                        // GetTemplate, which HTML-decodes it.
                        Template updateTemplate = GetById(templates[i].TemplateId);
                        updateTemplate.ParentId = PID;
                        // Children are processed before this template's own Update, so the
                        // children are written first.
                        UpdateChild(templates[i].Child, templates[i].TemplateId);
                        Update(updateTemplate.Id, updateTemplate);
                    }
                }
            }
        }

        /// <summary>
        /// Works like GetAllTemPlate but for export. It has no "General" group, it carries the text
        /// fields along, and every TemplateId is null, while deeper items keep the stored parent's
        /// Id in ParentId.
        /// </summary>
        public List<TemplateItem> GetAllTemPlateExport()
        {
            List<TemplateItem> export = new List<TemplateItem>();
            List<BodyPart> bodyPartRoot = _bodyPartRepository.GetEnable();
            foreach (BodyPart bodyPart in bodyPartRoot)
            {
                TemplateItem bp = new TemplateItem();
                bp.TemplateName = bodyPart.Name;
                bp.TemplateId = bodyPart.Id;
                bp.IsTemplate = false;
                List<TemplateItem> childItems = new List<TemplateItem>();
                var childTemplates = GetQueryable().Where(tem => tem.ParentId == bodyPart.Id)
                                                    .OrderBy(t => t.TemplateName)
                                                    .ToList();
                foreach (Template childTemplate in childTemplates)
                {
                    TemplateItem childItem = new TemplateItem();
                    childItem.TemplateName = childTemplate.TemplateName;
                    childItem.Code = childTemplate.Code;
                    childItem.TemplateId = null;
                    childItem.MicrobodyDescribe = childTemplate.MicrobodyDescribe;
                    childItem.Recommendation = childTemplate.Recommendation;
                    childItem.Consultaion = childTemplate.Consultation;
                    childItem.Diagnose = childTemplate.Diagnose;
                    childItem.Discuss = childTemplate.Discuss;

                    // GetChildExport adds one before using this value, so direct children show
                    // this template's name in ParentName without a prefix.
                    int i = -1;
                    childItem.Child = GetChildExport(childTemplate, i);
                    if (childItem.Child.Count > 0)
                    {
                        childItem.HasChild = true;
                    }
                    childItems.Add(childItem);
                }
                bp.Child = childItems;
                export.Add(bp);
            }
            return export;
        }

        /// <summary>
        /// Recurses the same way as GetChild, but also copies the text fields and never sets
        /// HasChild.
        /// </summary>
        public List<TemplateItem> GetChildExport(Template template, int i)
        {
            i++;
            List<TemplateItem> childLevels = new List<TemplateItem>();
            var foundTemplates = GetQueryable().Where(temp => temp.ParentId.Equals(template.Id)).ToList();

            foreach (Template childTem in foundTemplates)
            {
                TemplateItem tI = new TemplateItem();
                tI.TemplateName = childTem.TemplateName;
                tI.TemplateId = null;
                tI.ParentName = template.TemplateName;
                for (int j = 0; j < i; j++)
                    tI.ParentName = "-- " + tI.ParentName;
                tI.ParentId = template.Id;
                tI.Code = childTem.Code;
                tI.MicrobodyDescribe = childTem.MicrobodyDescribe;
                tI.Recommendation = childTem.Recommendation;
                tI.Consultaion = childTem.Consultation;
                tI.Diagnose = childTem.Diagnose;
                tI.Discuss = childTem.Discuss;
                tI.Child = GetChildExport(childTem, i);
                childLevels.Add(tI);
            }
            return childLevels;
        }

        /// <summary>
        /// Id is left unset, so the result is a new document ready for Add; the item's Consultaion
        /// is copied into the template's Consultation.
        /// </summary>
        public Template ConvertToTemplate(TemplateItem templateItem, string PID)
        {
            Template template = new Template();
            template.Code = templateItem.Code;
            template.Diagnose = templateItem.Diagnose;
            template.MicrobodyDescribe = templateItem.MicrobodyDescribe;
            template.Discuss = templateItem.Discuss;
            template.Recommendation = templateItem.Recommendation;
            template.Consultation = templateItem.Consultaion;
            template.TemplateName = templateItem.TemplateName;
            template.ParentId = PID;
            return template;
        }
        /// <summary>
        /// Counts the siblings under PID that have exactly this name, leaving out the template TID
        /// itself. A result of 0 means the name is free; e.g. renaming a template to its own
        /// current name still gives 0.
        /// </summary>
        public int CheckValidName(string PID, string TID, string templateName)
        {
            var templates = GetQueryable().Where(t => t.ParentId == PID && t.Id != TID && t.TemplateName.Equals(templateName));
            return templates.Count();
        }

        /// <summary>
        /// Returns another template that already uses this code, ignoring TID, or null when the
        /// code is free. Codes are compared across all parents.
        /// </summary>
        public Template GetByCode(string code, string TID)
        {
            return GetQueryable().Where(t => t.Id != TID && t.Code == code).FirstOrDefault();
        }
    }
}
