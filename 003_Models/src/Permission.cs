/*
 * Holds a set of independent on/off permission flags, and groups lists of them under a group.
 */
using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;

namespace Models
{
    public class Permission
    {
        /// <summary>
        /// Each flag is read on its own; nothing here makes one flag imply another.
        /// </summary>
        public bool Admin { set; get; }
        public bool Demo { set; get; }
        public bool Manager { set; get; }
        public bool StudyEditable { set; get; }
        public bool OutsiderDoctor { set; get; }
        public bool RequestOutsider { set; get; }
        public bool Assignable { set; get; }
        public bool BranchManager { set; get; }
        public bool KTV { set; get; }
        public bool Doctor { set; get; }
        public bool ApproveDoctor { set; get; }
        public bool PACSViewerFull { set; get; }
        public bool ReadingDoctor { set; get; }
        public bool UserManager { set; get; }
        public bool GroupManager { set; get; }
        public bool TemplateReportManager { set; get; }
        public bool SiteManager { set; get; }
        public bool StatusManager { set; get; }
        public bool OrderDoctorManager { set; get; }
        public bool LogManager { set; get; }
        public bool ShareStudy { set; get; }
        public bool SystemConfig { set; get; }  
        public bool EditPrintReport { get; set; }
    }

    /// <summary>
    /// Pairs a group, whose id is stored as an ObjectId, with a list of permission sets.
    /// </summary>
    public class GroupPermissionModel
    {

        [BsonRepresentation(MongoDB.Bson.BsonType.ObjectId)]
        public string groupId { get; set; }
        public string groupName { get; set; }
        /// <summary>
        /// A group can carry more than one permission set; nothing here merges them.
        /// </summary>
        public List<Permission> listPermissions { get; set; }

    }
}
