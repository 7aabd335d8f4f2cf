/*
 * Checks shared repository behaviour (paging totals, soft and hard delete) and two specific
 * queries, patient duplicate detection and user filtering, using repositories resolved from the
 * API's service container. Rows get a random suffix so that queries filtered on it ignore data
 * from other tests.
 */
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Models;
using Models.Request;
using MongoDB.Driver.Linq;
using Repository.IRepository;
using Xunit;

namespace DPS.Tests
{
    /// <summary>
    /// Repository rules the jobs rest on, through the repositories of the API's container against
    /// the MongoDB stand-in.
    /// </summary>
    [Collection("api")]
    public class RepositoryTests
    {
        /// <summary>
        /// Resolved services from all Get calls in one test share this scope.
        /// </summary>
        private readonly IServiceScope _scope;
        private readonly string _s = Guid.NewGuid().ToString("N").Substring(0, 8);

        public RepositoryTests(ApiFixture api)
        {
            _scope = api.Services.CreateScope();
        }

        private T Get<T>() => _scope.ServiceProvider.GetRequiredService<T>();

        [Fact]
        public void PagingCountsAllAndSoftDeleteHides()
        {
            var repository = Get<ITechnicianRepository>();
            var items = Enumerable.Range(1, 5).Select(i => repository.Add(new Technician { Name = "P" + i + _s })).ToList();
            // With arguments 3 and 2 over P1 to P5 sorted by name, the page is P4 and P5 while
            // total still counts all five matches.
            var page = repository.GetPaginated(repository.GetQueryable().Where(t => t.Name.Contains(_s)).OrderBy(t => t.Name), out var total, 3, 2);
            Assert.Equal(5, total);
            Assert.Equal(new[] { "P4" + _s, "P5" + _s }, page.Select(t => t.Name));

            var deleted = items[0];
            // Delete is soft: the row disappears from GetById, GetExist, GetAll, GetQueryable and
            // GetByIds but stays reachable through GetDeletableById with IsDeleted set.
            Assert.True(repository.Delete(deleted));
            Assert.Null(repository.GetById(deleted.Id));
            Assert.Null(repository.GetExist("Name", deleted.Name));
            Assert.DoesNotContain(repository.GetAll(), t => t.Id == deleted.Id);
            Assert.Equal(4, repository.GetQueryable().Count(t => t.Name.Contains(_s)));
            Assert.Equal(new[] { items[1].Id }, repository.GetByIds(new[] { deleted.Id, items[1].Id }.ToList()).Select(t => t.Id));
            Assert.True(repository.GetDeletableById(deleted.Id).IsDeleted);

            // HardDelete removes the row so that even GetDeletableById finds nothing.
            repository.HardDelete(items[1].Id);
            Assert.Null(repository.GetDeletableById(items[1].Id));
        }

        [Fact]
        public void CheckExistPatientListsEachDuplicateOnceUnderFirstRule()
        {
            var repository = Get<IPatientRepository>();
            var byCmnd = repository.Add(new Patient { PatientsName = "BN" + _s, YOB = 1980, CMND = "9" + _s, PatientCode = "A" + _s });
            var byName = repository.Add(new Patient { PatientsName = "BN" + _s, YOB = 1980, PatientCode = "B" + _s });
            var byCode = repository.Add(new Patient { PatientsName = "Other" + _s, YOB = 1990, PatientCode = "B" + _s });
            repository.Add(new Patient { PatientsName = "BN" + _s, YOB = 1981, PatientCode = "C" + _s });

            // byCmnd also matches name and year, and byName also matches the code, yet each is
            // listed once under its first matching rule; the fourth patient differs in year and
            // code, so it is not listed. Results follow the rule order CMND, name and year, code.
            var found = repository.CheckExistPaient(new Patient { PatientsName = "BN" + _s, YOB = 1980, CMND = "9" + _s, PatientCode = "B" + _s });
            Assert.Equal(new[] { (byCmnd.Id, "CMND"), (byName.Id, "Tên và năm sinh"), (byCode.Id, "Mã bệnh nhân") },
                found.Select(t => (t.DuplicatePatient.Id, t.Type)));

            // With no CMND and an unmatched code, only the name and year rule fires, and it finds
            // both patients.
            Assert.Equal(new[] { byCmnd.Id, byName.Id }, repository.CheckExistPaient(new Patient { PatientsName = "BN" + _s, YOB = 1980, PatientCode = "Z" + _s }).Select(t => t.DuplicatePatient.Id));
            // The three false flags switch off every rule, so nothing is reported.
            Assert.Empty(repository.CheckExistPaient(new Patient { PatientsName = "BN" + _s, YOB = 1980, CMND = "9" + _s, PatientCode = "B" + _s }, false, false, false));
        }

        [Fact]
        public void FilterUserMatchesUnsignedNameCountsAllAndSorts()
        {
            var repository = Get<IUsersRepository>();
            repository.Add(new User { Username = "fa" + _s, FullName = "Nguyễn Văn Đức " + _s });
            repository.Add(new User { Username = "fb" + _s, FullName = "Lê Thị Hoa " + _s });
            repository.Add(new User { Username = "fc" + _s, FullName = "Trần Đức Anh " + _s });

            // The unaccented keyword matches the accented full name; total counts only that user.
            Assert.Equal(new[] { "fa" + _s }, repository.FilterUser("Nguyen Van Duc " + _s, 0, 10, out var total).Select(t => t.Username));
            Assert.Equal(1, total);

            // All three match the suffix; sorted ascending by full name the order is Lê, Nguyễn,
            // Trần, so skipping one and taking one gives fa.
            var page = repository.FilterUser(new SearchAndSortRequest { Keyword = _s, Skip = 1, Take = 1, SortField = "Fullname", SortDir = "asc" }, out total);
            Assert.Equal(3, total);
            Assert.Equal(new[] { "fa" + _s }, page.Select(t => t.Username));
            // With no sort field, results come newest first, the reverse of insertion.
            var newestFirst = repository.FilterUser(new SearchAndSortRequest { Keyword = _s, Skip = 0, Take = 10 }, out total);
            Assert.Equal(new[] { "fc" + _s, "fb" + _s, "fa" + _s }, newestFirst.Select(t => t.Username));
        }
    }
}
