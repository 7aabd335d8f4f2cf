/*
 * Records a shared-case-study entry for a user and case study when the first system config row
 * enables link sharing. Expiry is counted in hours from now, and a TimeShare of -1 means the share
 * never expires.
 */
using Microsoft.Extensions.Options;
using Models;
using Repository;
using Repository.IRepository;
using System;
using System.Linq;
using System.Net.Http;

namespace DPSApi.Helper
{
    public class ShareCaseStudyService : IShareCaseStudyService
    {
        private readonly ISystemConfigRepository _systemConfigRepository;
        private readonly ISharedCasestudyRepository _sharedCasestudyRepository;
        public ShareCaseStudyService(ISystemConfigRepository systemConfigRepository, ISharedCasestudyRepository sharedCasestudyRepository)
        {
            _systemConfigRepository = systemConfigRepository;
            _sharedCasestudyRepository = sharedCasestudyRepository;
        }

        public void CheckAndGenLinkShare(string userId, string caseStudyId)
        {
            SharedCasestudy sharedCasestudy = new SharedCasestudy();
            SystemConfig systemConfig = new SystemConfig();
            var systemConfigs = _systemConfigRepository.GetAll();
            // With no config rows, a default SystemConfig is used, so nothing is stored unless its
            // GenLinkShare is true.
            if (systemConfigs != null && systemConfigs.Count() > 0)
            {
                systemConfig = systemConfigs.First();
            }
            if (systemConfig.GenLinkShare == true)
            {
                sharedCasestudy.UserId = userId;
                sharedCasestudy.CasestudyId = caseStudyId;
                sharedCasestudy.StartTime = DateTime.Now;
                sharedCasestudy.HideInfo = false;
                sharedCasestudy.State = 1;
                // TimeShare 24 with StartTime 10:00 gives an expiry at 10:00 the next day, in
                // local server time.
                if(systemConfig.TimeShare == -1 )
                {
                    sharedCasestudy.ExpiredTime = DateTime.MaxValue;
                }
                else
                {
                    sharedCasestudy.ExpiredTime = sharedCasestudy.StartTime.AddHours(systemConfig.TimeShare);
                }
                // Each call adds a new record; existing shares for the same user and case study
                // are not checked here.
                _sharedCasestudyRepository.AddSharedCasestudy(sharedCasestudy);
            }
        }
    }
}
