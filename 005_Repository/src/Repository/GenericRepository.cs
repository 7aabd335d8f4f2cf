/*
 * Provides a MongoDB repository base for any MongoObject entity, keeping each entity type in a
 * collection named after its class. Deletion is soft by default: Delete sets IsDeleted and writes
 * the whole document back, and most reads AND the caller's filter with IsDeleted == false through
 * FilterDelete or FilterId. Sync and async pairs share these filters. The GetDeletable methods,
 * BulkWrite and GetCollection skip the flag, so soft-deleted documents stay reachable through
 * them.
 */
using Models;
using MongoDB.Bson;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using Repository.IRepository;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Repository.Repository
{
    public abstract class GenericRepository<TEntity> : IRepository.IRepository<TEntity>, IDisposable where TEntity : MongoObject
    {
        protected IMongoDatabase Database;
        protected IMongoCollection<TEntity> DbSet;
        /// <summary>
        /// Leaves Database and DbSet null, so a subclass using this constructor must assign DbSet
        /// before calling any member, or the call throws NullReferenceException.
        /// </summary>
        protected GenericRepository()
        {

        }
        protected GenericRepository(IDatabaseContext context)
        {
            Database = context.Database;
            // The collection name is the short CLR type name, so an entity class Order is stored
            // in the collection "Order".
            DbSet = Database.GetCollection<TEntity>(typeof(TEntity).Name);
        }
        public virtual IMongoQueryable<TEntity> GetQueryable()
        {
            // Soft-deleted documents are excluded here, so callers can compose further LINQ onto
            // this and pass it to GetPaginated.
            return DbSet.AsQueryable().Where(t => t.IsDeleted == false);

        }
        public virtual TEntity Add(TEntity obj)
        {
            DbSet.InsertOne(obj);
            return obj;
        }
        public virtual async Task<TEntity> AddAsync(TEntity obj)
        {
            await DbSet.InsertOneAsync(obj);
            return obj;
        }
        public virtual async Task<List<TEntity>> AddManyAsync(List<TEntity> objs)
        {
            await DbSet.InsertManyAsync(objs);
            return objs;
        }
        public List<TEntity> AddMany(List<TEntity> objs)
        {
            DbSet.InsertMany(objs);
            return objs;
        }

        /// <summary>
        /// Only suppresses finalization; no connection or collection is released.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        public virtual IEnumerable<TEntity> GetAll()
        {
            var filterBuilder = FilterDelete();
            return DbSet.Find(filterBuilder).ToList();
        }
        public virtual async Task<IEnumerable<TEntity>> GetAllAsync()
        {
            var filterBuilder = FilterDelete();
            return (await DbSet.FindAsync(filterBuilder)).ToList();
        }

        /// <summary>
        /// SingleOrDefault returns null when no document matches or the match is soft-deleted, and
        /// throws if the filter matches more than one.
        /// </summary>
        public TEntity GetById(string id)
        {
             return DbSet.Find(FilterId(id)).SingleOrDefault();
        }

        public virtual async Task<TEntity> GetByIdAsync(string id)
        {
             return await DbSet.Find(FilterId(id)).SingleOrDefaultAsync();
        }

        /// <summary>
        /// The passed object is replaced in full, so any other unsaved changes on it are written
        /// too; IsAcknowledged reports that the server accepted the write, not that a document
        /// matched.
        /// </summary>
        public bool Delete(TEntity obj)
        {
            obj.IsDeleted = true;
            var result = DbSet.ReplaceOne(FilterId(obj.Id), obj);
            return result.IsAcknowledged;
        }
        public virtual async Task<bool> DeleteAsync(TEntity obj)
        {
            obj.IsDeleted = true;
            var result = await DbSet.ReplaceOneAsync(FilterId(obj.Id), obj);
            return result.IsAcknowledged;
        }

        /// <summary>
        /// Unlike the reads, the filter here checks only Id, so a soft-deleted document can still
        /// be overwritten; ModifiedDate uses local time.
        /// </summary>
        public virtual TEntity Update(string id, TEntity obj)
        {
            obj.ModifiedDate = DateTime.Now;
            var filter = Builders<TEntity>.Filter.Eq(t => t.Id, id);
            DbSet.ReplaceOne(filter, obj);
            return obj;
        }
        public virtual async Task<TEntity> UpdateAsync(string id, TEntity obj)
        {
            obj.ModifiedDate = DateTime.Now;
            var filter = Builders<TEntity>.Filter.Eq(t => t.Id, id);
            await DbSet.ReplaceOneAsync(filter, obj);
            return obj;
        }

        /// <summary>
        /// total counts the whole filtered query before paging, so with 120 matches, skip 100 and
        /// take 50, total is 120 and 20 items come back.
        /// </summary>
        public List<TEntity> GetPaginated(IMongoQueryable<TEntity> filter, out int total,int skipNumber = 0, int takeNumber = 50)
        {
            total = filter.Count();
            return filter.Skip(skipNumber).Take(takeNumber).ToList();
        }
        /// <summary>
        /// Adds no deletion filter and returns no total, so the queryable should come from
        /// GetQueryable to exclude soft-deleted documents.
        /// </summary>
        public virtual async Task<List<TEntity>> GetPaginatedAsync(IMongoQueryable<TEntity> filter,  int skipNumber = 0, int takeNumber = 50, string partitionKey = null )
        {
            return await filter.Skip(skipNumber).Take(takeNumber).ToListAsync();
        }
        /// <summary>
        /// Applies Skip then Limit after ANDing the deletion filter, so pages count only
        /// non-deleted documents.
        /// </summary>
        public virtual async Task<List<TEntity>> GetPaginatedAsync(FilterDefinition<TEntity> filter, int skipNumber = 0, int takeNumber = 50, string partitionKey = null)
        {
            var filterBuilder = FilterDelete();
            return await DbSet.Find(Builders<TEntity>.Filter.And(filter, filterBuilder)).Skip(skipNumber).Limit(takeNumber).ToListAsync();
        }
        public virtual async Task<List<TEntity>> FilterAync(FilterDefinition<TEntity> filter)
        {
            var filterBuilder = FilterDelete();

            return await DbSet.Find(Builders<TEntity>.Filter.And(filter, filterBuilder)).ToListAsync();
        }
        public List<TEntity> Filter(FilterDefinition<TEntity> filter)
        {
            var filterBuilder = FilterDelete();
            return DbSet.Find(Builders<TEntity>.Filter.And(filter, filterBuilder)).ToList();
        }
        /// <summary>
        /// Because Id equality is combined with the deletion filter, GetById, Delete and HardDelete
        /// cannot reach a document that is already soft-deleted.
        /// </summary>
        protected static FilterDefinition<TEntity> FilterId(string key)
        {
            var filterBuilder = FilterDelete();
            var filterBuiltin = Builders<TEntity>.Filter.Eq(t => t.Id, key);
            return Builders<TEntity>.Filter.And(filterBuiltin, filterBuilder);
        }
        protected static FilterDefinition<TEntity> FilterDelete()
        {
            return Builders<TEntity>.Filter.Eq(t => t.IsDeleted, false);
        }
        /// <summary>
        /// Physically removes the document, but only one not yet soft-deleted, since FilterId
        /// excludes flagged ones.
        /// </summary>
        public virtual async Task<bool> HardDeleteAsync(string id)
        {
            var result = await DbSet.DeleteOneAsync(FilterId(id));
            return result.IsAcknowledged;
        }
        public bool HardDelete(string id)
        {
            var result =  DbSet.DeleteOne(FilterId(id));
            return result.IsAcknowledged;
        }
        public TEntity FilterFirstOrDefault(FilterDefinition<TEntity> filter)
        {
            var filterBuilder = FilterDelete();
            var filterCombine = Builders<TEntity>.Filter.And(filter, filterBuilder);

            return DbSet.Find(filterCombine).FirstOrDefault();
        }
        public virtual async Task<TEntity> FilterFirstOrDefaultAync(FilterDefinition<TEntity> filter)
        {
            var filterBuilder = FilterDelete();
            var filterCombine = Builders<TEntity>.Filter.And(filter, filterBuilder);

            return await DbSet.Find(filterCombine).FirstOrDefaultAsync();
        }

        /// <summary>
        /// The field is matched by its stored name as a string; returns the first non-deleted match
        /// or null.
        /// </summary>
        public TEntity GetExist(string field, string value)
        {
            var filterField = Builders<TEntity>.Filter.Eq(field, value);
            var filterBuilder = FilterDelete();
            var filterBuilderFirst = Builders<TEntity>.Filter.And(filterField, filterBuilder);
            return DbSet.Find(filterBuilderFirst).FirstOrDefault();
        }
        /// <summary>
        /// Excludes the document with the given id, so while editing record "a1" a match means
        /// another record already holds the value.
        /// </summary>
        public TEntity GetExist(string field, string value, string id)
        {
            var filterField = Builders<TEntity>.Filter.Eq(field, value);
            var filterBuilder = FilterDelete();
            var filterBuilderId = Builders<TEntity>.Filter.Ne(t => t.Id, id);
            var filterBuilderFirst = Builders<TEntity>.Filter.And(filterField, filterBuilder, filterBuilderId);
            return DbSet.Find(filterBuilderFirst).FirstOrDefault();
        }
        /// <summary>
        /// Ids with no live document are simply absent, an empty list matches nothing, and results
        /// follow server order rather than the list's order.
        /// </summary>
        public Task<List<TEntity>> GetByIdsAsync(List<string> ids)
        {
            var filterField = Builders<TEntity>.Filter.In(t => t.Id, ids);
            var filterBuilder = FilterDelete();
            var filterBuilderFirst = Builders<TEntity>.Filter.And(filterField, filterBuilder);
            return DbSet.Find(filterBuilderFirst).ToListAsync();
        }
        public List<TEntity> GetByIds(List<string> ids)
        {
            var filterField = Builders<TEntity>.Filter.In(t => t.Id, ids);
            var filterBuilder = FilterDelete();
            var filterBuilderFirst = Builders<TEntity>.Filter.And(filterField, filterBuilder);
            return DbSet.Find(filterBuilderFirst).ToList();
        }

        /// <summary>
        /// Filters on Id alone, so soft-deleted documents are returned too.
        /// </summary>
        public TEntity GetDeletableById(string id)
        {
            var filter = Builders<TEntity>.Filter.Eq(t => t.Id, id);
            return DbSet.Find(filter).SingleOrDefault();
        }
        public List<TEntity> GetDeletableByIds(List<string> ids)
        {
            var filter = Builders<TEntity>.Filter.In(t => t.Id, ids);
            return DbSet.Find(filter).ToList();
        }
        /// <summary>
        /// The write models run unchanged, with no deletion filter added.
        /// </summary>
        public BulkWriteResult<TEntity> BulkWrite(List<WriteModel<TEntity>> listCommand)
        {
            return DbSet.BulkWrite(listCommand);
        }
        public Task<BulkWriteResult<TEntity>> BulkWriteAsync(List<WriteModel<TEntity>> listCommand)
        {
            return DbSet.BulkWriteAsync(listCommand);
        }
        /// <summary>
        /// Exposes the raw collection, so queries through it see soft-deleted documents.
        /// </summary>
        public IMongoCollection<TEntity> GetCollection()
        {
            return DbSet;
        }
    }
}
