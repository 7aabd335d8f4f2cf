/*
 * Defines the generic MongoDB-backed contract that every repository interface in this folder
 * extends, with TEntity limited to reference types. Most operations come in pairs: a blocking
 * method and a Task-returning twin. A caller can build a query from GetQueryable and pass it to
 * GetPaginated, or build a FilterDefinition and pass it to Filter or GetPaginatedAsync. Writes
 * prepared as lists of WriteModel go through BulkWrite in one call, and GetCollection exposes the
 * driver collection directly. The interface is IDisposable, so an implementation can be released
 * with using or Dispose.
 */
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Repository.IRepository
{
    public interface IRepository<TEntity> : IDisposable where TEntity : class
    {
        IMongoQueryable<TEntity> GetQueryable();

        Task<TEntity> AddAsync(TEntity obj);
        TEntity Add(TEntity obj);

        Task<List<TEntity>> AddManyAsync(List<TEntity> objs);
        List<TEntity> AddMany(List<TEntity> objs);


        Task<TEntity> GetByIdAsync(string id);
        TEntity GetById(string id);

        TEntity GetDeletableById(string id);


        Task<List<TEntity>> GetByIdsAsync(List<string> id);
        List<TEntity> GetByIds(List<string> id);
        List<TEntity> GetDeletableByIds(List<string> id);


        Task<IEnumerable<TEntity>> GetAllAsync();
        IEnumerable<TEntity> GetAll();

        Task<TEntity> UpdateAsync(string id, TEntity obj);
        TEntity Update(string id, TEntity obj);

        Task<bool> DeleteAsync(TEntity obj);
        bool Delete(TEntity obj);

        Task<bool> HardDeleteAsync(string id);
        bool HardDelete(string id);

        Task<List<TEntity>> GetPaginatedAsync(FilterDefinition<TEntity> filter, int skipNumber = 0, int takeNumber = 50, string partitionKey = null);
        /// <summary>
        /// Unlike the async paging overloads, this one reports a total through an out parameter, so
        /// the caller need not initialise it. If only the queryable is passed, skipNumber is 0 and
        /// takeNumber is 50.
        /// </summary>
        List<TEntity> GetPaginated(IMongoQueryable<TEntity> filter, out int total, int skipNumber = 0, int takeNumber = 50);
        Task<List<TEntity>> GetPaginatedAsync(IMongoQueryable<TEntity> filter, int skipNumber = 0, int takeNumber = 50, string partitionKey = null);
        List<TEntity> Filter(FilterDefinition<TEntity> filter);
        Task<List<TEntity>> FilterAync(FilterDefinition<TEntity> filter);

        TEntity FilterFirstOrDefault(FilterDefinition<TEntity> filter);
        Task<TEntity> FilterFirstOrDefaultAync(FilterDefinition<TEntity> filter);
        TEntity GetExist(string field, string value);
        TEntity GetExist(string field, string value, string id);
        /// <summary>
        /// Takes lists shaped like those returned by the entity repositories'
        /// ConvertList...ToUpdateCommand methods, and returns the driver's BulkWriteResult.
        /// </summary>
        BulkWriteResult<TEntity> BulkWrite(List<WriteModel<TEntity>> listCommand);
        Task<BulkWriteResult<TEntity>> BulkWriteAsync(List<WriteModel<TEntity>> listCommand);

        IMongoCollection<TEntity> GetCollection();
    }
}
