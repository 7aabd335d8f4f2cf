/*
 * Admin-only endpoint that returns every role from the role repository in a successful Result.
 */
using log4net;
using Microsoft.AspNetCore.Mvc;
using Models;
using Repository;
using Repository.IRepository;

namespace DPSApi.Controllers
{
    /// <summary>
    /// The admin role is required at class level, so the rule covers every action in this
    /// controller.
    /// </summary>
    [ApiController]
    [Produces("application/json")]
    [Route("api/[controller]")]
    [global::Helpers.Authorize("admin")]
    public class RoleController : ControllerBase
    {
        private readonly IRoleRepository _roleRepository;
        public RoleController(IRoleRepository roleRepository)
        {
            _roleRepository = roleRepository;
        }

        [HttpGet]
        public ActionResult Get()
        {
            var roles = _roleRepository.GetAll();
            return Ok(new Result(true, roles));
        }
    }
}
