/*
 * Serves HTTP endpoints for searching, listing, creating, renaming, enabling or disabling, and
 * deleting branches, and for linking users to them. Membership is held in two places that the
 * actions keep in step: UserBranch link records in the user-branch repository, and the Branchs
 * list saved on each User. Toggle and Delete read a branch's links, then change Branchs on the
 * users that GetDeletableByIds returns, Delete through RemoveBranchUser and Toggle through it or
 * its own loop. Every action answers through Ok, so the HTTP status is 200 even for validation,
 * not-found or exception outcomes, and the Result body carries the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using MongoDB.Driver;
using Helpers;
using Microsoft.AspNetCore.Mvc;
using Models;
using Models.ItemView;
using Models.Request;
using Repository.IRepository;
using Utilities;
using static Utilities.ErrorConstants;

namespace DPSApi.Controllers
{
    [ApiController]
    [Produces("application/json")]
    [Route("api/[controller]")]
    public class BranchController : ControllerBase
    {
        /// <summary>
        /// Injected through the constructor; the user-branch repository holds the link records,
        /// while the users repository stores each user's Branchs list.
        /// </summary>
        private readonly IBranchRepository _branchRepository;
        private readonly IUsersRepository _userRepository;
        private readonly IUserBranchRepository _userBranchRepository;
        private readonly ICaseStudyRepository _caseStudyRepository;
        /// <summary>
        /// Shared by every instance; each action's catch block logs its exception here at Fatal
        /// level before returning the generic exception Result.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(BranchController));

        public BranchController(IBranchRepository branchRepository, IUserBranchRepository userBranchRepository, IUsersRepository userRepository, ICaseStudyRepository caseStudyRepository)
        {
            _branchRepository = branchRepository;
            _userBranchRepository = userBranchRepository;
            _userRepository = userRepository;
            _caseStudyRepository = caseStudyRepository;
        }

        [HttpPost("Search")]
        [Authorize("Quản lý branch")]
        public ActionResult Search([FromBody]GeneralSearchRequest request)
        {
            int total = 0;
            // SearchByName pages with Take and Skip and fills total through the out parameter;
            // PageResponse pairs that total with the returned page.
            var searchResult = _branchRepository.SearchByName(request.Keyword, request.Take, request.Skip, out total);
            return Ok(new Result(true, new PageResponse(total, searchResult)));
        }

        [HttpGet]
        [Authorize("Quản lý branch")]
        public ActionResult GetAll()
        {
            var result = _branchRepository.GetAll();
            return Ok(new Result(true, result));
        }

        [HttpPost]
        [Authorize("Quản lý branch")]
        public ActionResult Add([FromBody]BranchRequest request)
        {
            // Invalid input is answered with the ModelState errors before any repository is
            // touched.
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            try
            {
                // Trimming first means names differing only by outer spaces hit the duplicate
                // check; a name that is empty after trimming skips the check entirely.
                request.Name = request.Name.Trim();
                if(!string.IsNullOrEmpty(request.Name))
				{
                    var existedBranch = _branchRepository.GetByName(request.Name);
                    if(existedBranch != null)
					{
                        return Ok(new Result("Tên đã bị trùng"));
					}
				}
                // Only Name and Description are copied from the request; the response is whatever
                // the repository's Add returns.
                Branch branch = new Branch();
                branch.Name = request.Name;
                branch.Description = request.Description;
                var createdBranch = _branchRepository.Add(branch);
                return Ok(new Result(true, createdBranch));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }

        [HttpPut("{branchId}")]
        [Authorize("Quản lý branch")]
        public ActionResult Update(string branchId, [FromBody]BranchRequest request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            try
            {
                // The stored branch is loaded and modified so that fields the request lacks, such
                // as IsEnabled, are written back unchanged.
                var branch = _branchRepository.GetById(branchId);
                if(branch == null)
				{
                    return Ok(new Result(CommonMessage.NOT_FOUND));
                }
                request.Name = request.Name.Trim();
                if (!string.IsNullOrEmpty(request.Name))
                {
                    var existedBranch = _branchRepository.GetByName(request.Name);
                    // The Id comparison lets a branch keep its own name: saving branch A with A's
                    // current name finds A itself and passes.
                    if (existedBranch != null && existedBranch.Id != branchId)
                    {
                        return Ok(new Result("Tên đã bị trùng"));
                    }
                }
                branch.Name = request.Name;
                branch.Name = request.Name;
				branch.Description = request.Description;
                // The full branch object is written back under branchId, and the Result returns
                // what Update gives back.
                var updatedBranch = _branchRepository.Update(branchId, branch);
                return Ok(new Result(true, updatedBranch));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }

        [HttpPut("Toggle/{branchId}")]
        [Authorize("Quản lý branch")]
        public ActionResult Toggle(string branchId)
        {
            try
            {
                var branch = _branchRepository.GetById(branchId);
                if (branch == null)
                {
                    return Ok(new Result(CommonMessage.NOT_FOUND));
                }
                // The old value decides which way users are adjusted below: true means the branch
                // has just been disabled.
                bool oldStatus = branch.IsEnabled;
                branch.IsEnabled = !oldStatus;
                var updatedBranch = _branchRepository.Update(branchId, branch);
                // UserBranch links are never deleted here, which is what lets re-enabling restore
                // the id to users' Branchs lists from these same records.
                var branchUsers = _userBranchRepository.GetByBranchId(branchId);
                var userIds = branchUsers.Select(t => t.UserId).ToList();
                var deletableUsers = _userRepository.GetDeletableByIds(userIds);
                if (oldStatus) // inactive
                {
                    // Disabling only strips the id from Branchs; membership survives in the link
                    // records.
                    RemoveBranchUser(deletableUsers, branchId);
                }
                else
				{
					// A user who already has the id (added while the branch was disabled) keeps a
					// single entry.
					foreach (var user in deletableUsers.Where(t => !t.Branchs.Contains(branchId)))
					{
                        user.Branchs.Add(branchId);
                        _userRepository.Update(user.Id, user);
					}
				}
                return Ok(new Result(true, updatedBranch));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }

        [HttpGet("User/{id}")]
        [Authorize("Quản lý branch")]
        public ActionResult GetUser(string id)
        {
            try
            {
                // The branch is checked first so an unknown id gives the not-found Result rather
                // than an empty list.
                var branch = _branchRepository.GetById(id);
                if (branch == null)
                {
                    return Ok(new Result(CommonMessage.NOT_FOUND));
                }
                var usersBranch = _userBranchRepository.GetByBranchId(id);
                var userIds = usersBranch.Select(t => t.UserId).ToList();
                // Only Id, Username and the full name are projected into the response, not the
                // whole User object.
                var users = _userRepository.GetByIds(userIds).Select(t => new { t.Id, t.Username, FullName = t.GetFullName() });
                return Ok(new Result(true, users));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }

        [HttpPost("AddUser")]
        [Authorize("Quản lý branch")]
        public ActionResult AddUser([FromBody] UserBranchRequest request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }
            try
            {
                var user = _userRepository.GetById(request.UserId);
                var branch = _branchRepository.GetById(request.BranchId);
                if(user == null || branch == null)
				{
                    return Ok(new Result(CommonMessage.NOT_FOUND));
                }
                // An existing link for this pair rejects the request, so each user and branch pair
                // has at most one UserBranch record.
                var userBranch = _userBranchRepository.GetByUserIdAndBranchId(request.UserId, request.BranchId);
                if(userBranch != null)
				{
                    return Ok(new Result("Người dùng đã thuộc chi nhánh"));
				}
                var newUserBranch = new UserBranch();
                newUserBranch.BranchId = request.BranchId;
                newUserBranch.UserId = request.UserId;
                // The link record is saved first, then the same branch id is appended to the
                // user's Branchs list and the user is saved.
                _userBranchRepository.Add(newUserBranch);
				user.Branchs.Add(request.BranchId);
                _userRepository.Update(user.Id, user);
                return Ok(new Result(true, newUserBranch));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }

        [HttpPost("RemoveUser")]
        [Authorize("Quản lý branch")]
        public ActionResult RemoveUser([FromBody] UserBranchRequest request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            try
            {
                var user = _userRepository.GetById(request.UserId);
                var branch = _branchRepository.GetById(request.BranchId);
                if (user == null || branch == null)
                {
                    return Ok(new Result(CommonMessage.NOT_FOUND));
                }
                // Removal needs an existing link; without one an error Result is returned and the
                // user's Branchs list is left untouched.
                var userBranch = _userBranchRepository.GetByUserIdAndBranchId(request.UserId, request.BranchId);
                if (userBranch == null)
                {
                    return Ok(new Result("Người dùng không thuộc chi nhánh"));
                }
                // The link is removed permanently, then the id is dropped from the user's Branchs
                // list so both stores agree.
                _userBranchRepository.HardDelete(userBranch.Id);
                user.Branchs.Remove(request.BranchId);
                _userRepository.Update(user.Id, user);
                return Ok(new Result(true));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }

        [HttpDelete("{branchId}")]
        [Authorize("Quản lý branch")]
        public ActionResult Delete(string branchId)
        {
            try
            {
                var branch = _branchRepository.GetById(branchId);
                if (branch == null)
                {
                    return Ok(new Result(CommonMessage.NOT_FOUND));
                }
                // Any case study that references the branch blocks deletion; a count of zero lets
                // it proceed.
                var casesCount = _caseStudyRepository.CountByBranchId(branchId);
                if(casesCount > 0)
				{
                    return Ok(new Result("Không thể xóa chi nhánh đã có ca khám"));
				}
                // The branch's links and their user ids are read into lists before the loop
                // hard-deletes the link records.
                _branchRepository.Delete(branch);
                var branchUsers = _userBranchRepository.GetByBranchId(branchId);
                var userIds = branchUsers.Select(t => t.UserId).ToList();
                var deletableUsers = _userRepository.GetDeletableByIds(userIds);
				foreach (var userBranch in branchUsers)
				{
                    _userBranchRepository.HardDelete(userBranch.Id);
				}
                // Only users returned by GetDeletableByIds have the id removed from Branchs; the
                // link records were deleted for every linked user.
                RemoveBranchUser(deletableUsers, branchId);

                return Ok(new Result(true));
            }
            catch (Exception ex)
            {
                log.Fatal(ex);
                return Ok(new Result(CommonMessage.EXCEPTION));
            }
        }

        /// <summary>
        /// Removes the branch id from each given user's Branchs list and saves each user
        /// separately; an empty list does nothing.
        /// </summary>
        private void RemoveBranchUser(List<User> users, string branchId)
		{
			foreach (var user in users)
			{
                user.Branchs.Remove(branchId);
                _userRepository.Update(user.Id, user);
			}
		}
    }
}
