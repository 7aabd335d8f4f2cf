using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Options;
using Models;
using Models.ItemView;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using Repository.IRepository;

namespace Repository.Repository
{
    /// <summary>
    /// Shared case study links. A link is open while its State is 1 and its ExpiredTime is ahead;
    /// revoking sets State to 99.
    /// </summary>
    public class SharedCasestudyRepository : GenericRepository<SharedCasestudy>, ISharedCasestudyRepository
    {
        private readonly IDatabaseContext _context;
        private readonly IOptions<AppSettings> _setting;
        public SharedCasestudyRepository(IOptions<AppSettings> setting, IDatabaseContext context) : base(context)
        {
            _setting = setting;
            _context = context;
        }

        /// <summary>
        /// Gives the link a new random token, stores it, and returns the link as shown to the user.
        /// </summary>
        public SharedCasestudyItem AddSharedCasestudy(SharedCasestudy sharedCasestudy)
        {
            sharedCasestudy.Token = Guid.NewGuid().ToString("N");
            Add(sharedCasestudy);
            return ToItem(sharedCasestudy);
        }

        public SharedCasestudy GetByToken(string token)
        {
            return GetQueryable().FirstOrDefault(t => t.Token == token);
        }

        public SharedCasestudy GetValidByToken(string token)
        {
            var now = DateTime.Now;
            return GetQueryable().FirstOrDefault(t => t.Token == token && t.State == 1 && t.ExpiredTime > now);
        }

        public SharedCasestudyItem GetItemById(string SCID)
        {
            var sharedCasestudy = GetById(SCID);
            return sharedCasestudy == null ? null : ToItem(sharedCasestudy);
        }

        /// <summary>
        /// The open links of a case study.
        /// </summary>
        public List<SharedCasestudyItem> GetListSCByCSID(string CSID)
        {
            var now = DateTime.Now;
            return GetQueryable().Where(t => t.CasestudyId == CSID && t.State == 1 && t.ExpiredTime > now)
                .OrderByDescending(t => t.StartTime).ToList().Select(ToItem).ToList();
        }

        public List<SharedCasestudy> GetListByCSID(string CSID)
        {
            return GetQueryable().Where(t => t.CasestudyId == CSID).ToList();
        }

        public bool CheckValidSharedLink(string SCID)
        {
            var sharedCasestudy = GetById(SCID);
            // Times read back as UTC, so the comparison is made in UTC.
            return sharedCasestudy != null && sharedCasestudy.State == 1 && sharedCasestudy.ExpiredTime.ToUniversalTime() > DateTime.UtcNow;
        }

        /// <summary>
        /// Returns the case study id of an open link, or null.
        /// </summary>
        public string CheckValidSharedLinkByToken(string token)
        {
            return GetValidByToken(token)?.CasestudyId;
        }

        private SharedCasestudyItem ToItem(SharedCasestudy sharedCasestudy)
        {
            return new SharedCasestudyItem
            {
                Id = sharedCasestudy.Id,
                ExpiredTime = sharedCasestudy.ExpiredTime.ToLocalTime().ToString("dd/MM/yyyy HH:mm"),
                HideInfo = sharedCasestudy.HideInfo.ToString(),
                Token = sharedCasestudy.Token,
                ShareLink = string.Format("{0}/api/SharedCasestudy/{1}", _setting.Value.DPSUrl, sharedCasestudy.Token)
            };
        }
    }
}
