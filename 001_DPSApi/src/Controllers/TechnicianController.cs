/*
 * Manages technician records through the repository with search, list, add, update and delete
 * endpoints. Add and Update reject a request whose trimmed name, or whose HIS code when one is
 * given, already belongs to another technician; both checks run before anything is written. Update
 * and Delete load the record by the route id first and answer NOT_FOUND when it is missing. Every
 * rejection is a Result carrying a message, returned with HTTP status 200.
 */
using Helpers;
using Microsoft.AspNetCore.Mvc;
using Models;
using Models.ItemView;
using Models.Request;
using Repository;
using Repository.IRepository;
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Utilities;

namespace DPSApi.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    [Produces("application/json")]
    public class TechnicianController : ControllerBase
    {
        private readonly ITechnicianRepository _technicianRepository;
        public TechnicianController(ITechnicianRepository technicianRepository)
        {
            _technicianRepository = technicianRepository;
        }

        [HttpPost("Search")]
        [Authorize("Quản lý danh mục,Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public ActionResult Search([FromBody] SearchAndSortRequest request)
        {
            var total = 0;
            // total is passed by ref so the repository can report the full match count, while the
            // list holds only the page taken after Skip; PageResponse pairs the two.
            List<Technician> technicians = _technicianRepository.SearchByName(request.Keyword, request.Take, request.Skip, ref total, request.SortField, request.SortDir);
            return Ok(new Result(true, new PageResponse(total, technicians)));
        }

        [HttpGet]
        [Authorize("Quản lý danh mục,Bác sĩ duyệt,Bác sĩ đọc,Kỹ thuật viên")]
        public ActionResult GetAll()
        {
            var technicians = _technicianRepository.GetAll();
            return Ok(new Result(true, technicians));
        }


        [HttpPost]
        [Authorize("Quản lý danh mục")]
        public ActionResult Add([FromBody] TechnicianRequest request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            // The name is trimmed before the duplicate lookup and stored trimmed, so "X " and "X"
            // count as the same name.
            request.Name = request.Name.Trim();
            // check hisCode
            if (!string.IsNullOrEmpty(request.HisCode))
            {
                // A null or empty HisCode skips this check, so any number of technicians may have
                // no code. HisCode is not trimmed and is stored as sent.
                var technicianCheckHisCode = _technicianRepository.GetByHisCode(request.HisCode);
                if (technicianCheckHisCode != null)
                {
                    return Ok(new Result("Mã HIS đã bị trùng"));
                }
            }
            // check name
            var technicianCheckName = _technicianRepository.GetByName(request.Name);
            // Any existing technician with this name blocks the add; whether the match ignores
            // case depends on the repository's GetByName.
            if (technicianCheckName != null)
            {
                return Ok(new Result("Tên đã bị trùng"));
            }

            // Only name, phone and HIS code are copied from the request; the response returns
            // whatever the repository's Add gives back.
            var technician = new Technician();
            technician.Name = request.Name;
            technician.PhoneNo = request.PhoneNo;
            technician.HisCode = request.HisCode;


            var data = _technicianRepository.Add(technician);

            return Ok(new Result(true, data));
        }

        [HttpPut("{technicianId}")]
        [Authorize("Quản lý danh mục")]
        public ActionResult Update(string technicianId, [FromBody] TechnicianRequest request)
        {
            if (!ModelState.IsValid)
            {
                return Ok(new Result(ModelState));
            }

            // The existence check runs before the duplicate checks, so an unknown id returns
            // NOT_FOUND even when the body would also collide.
            var technician = _technicianRepository.GetById(technicianId);
            if (technician == null)
            {
                return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
            }


            request.Name = request.Name.Trim();
            if (!string.IsNullOrEmpty(request.HisCode))
            {
                var technicianCheckHisCode = _technicianRepository.GetByHisCode(request.HisCode);
                // Comparing Ids lets a technician keep its own code. For example, if technician T
                // already holds code H and is saved again with H, the lookup finds T itself, the
                // Ids match, and the update goes through.
                if (technicianCheckHisCode != null && technicianCheckHisCode.Id != technician.Id)
                {
                    return Ok(new Result("Mã HIS đã bị trùng"));
                }
            }

            var technicianCheckName = _technicianRepository.GetByName(request.Name);
            // Same self-exclusion as the HIS code check, so resubmitting an unchanged name is
            // allowed.
            if (technicianCheckName != null && technicianCheckName.Id != technician.Id)
            {
                return Ok(new Result("Tên đã bị trùng"));
            }


            technician.Name = request.Name;
            technician.PhoneNo = request.PhoneNo;
            technician.HisCode = request.HisCode;

            // The route id is the update key; technician was loaded by that same id above.
            var data = _technicianRepository.Update(technicianId,technician);

            return Ok(new Result(true, data));
        }


        [HttpDelete("{technicianId}")]
        [Authorize("Quản lý danh mục")]
        public ActionResult Delete(string technicianId)
        {
            var technician = _technicianRepository.GetById(technicianId);
            if (technician == null)
            {
                return Ok(new Result(ErrorConstants.CommonMessage.NOT_FOUND));
            }

            // The loaded entity is passed to Delete, not the raw id, so only ids that resolve to a
            // record reach the repository.
            _technicianRepository.Delete(technician);

            // Success carries no data, only the true flag.
            return Ok(new Result(true));
        }


    }
}
