/*
 * Serves per-user settings and the choice of grid columns. GetUserCustomColumn returns the user's
 * saved column list when one exists and otherwise builds a default list from every column
 * definition, all shown. UpdateCustomColumn keeps one UserCustomColumn record per user: it updates
 * the record if present and inserts it otherwise. AddColumn appends to the shared column
 * definitions that the default list is built from.
 */
using Microsoft.Extensions.Options;
using Models;
using MongoDB.Driver;
using MongoDB.Driver.Linq;
using Repository.IRepository;
using System;
using System.Collections.Generic;
using System.Linq;
using static Utilities.Constants;
using Utilities.Exceptions;
using AppException = Utilities.Exceptions.AppException;

namespace Repository.Repository
{
    public class UserSettingsRepository : GenericRepository<UserSettings>, IUserSettingsRepository
    {
        /// <summary>
        /// mongo database
        /// </summary>
        private readonly IDatabaseContext _context;

        /// <summary>
        /// UserSettingsRepository
        /// </summary>
        /// <param name="context"></param>
        public UserSettingsRepository(IDatabaseContext context) : base(context)
        {
            _context = context;
        }
        /// <summary>
        /// AddColumn
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        public int AddColumn(Column column)
        {
            // Returns 1 whenever the insert does not throw; an insert error propagates to the
            // caller.
            _context.Column.InsertOne(column);
            return 1;
        }
        /// <summary>
        /// GetUserCustomColumn
        /// </summary>
        /// <param name="UserId"></param>
        /// <returns></returns>
        public List<Models.ItemView.ColumnItem> GetUserCustomColumn(string UserId)
        {
            // lay danh sach cac column user da custom
            var userCustomColumn = _context.UserCustomColumn.AsQueryable()
                .Where(u => u.UserId == UserId).FirstOrDefault();
            if (userCustomColumn != null)
            {
                // The saved list is returned as stored, so columns added later through AddColumn
                // do not appear in it.
                return userCustomColumn.Columns;
            }

            // Columns are ordered by creation date, oldest first, so the default order follows the
            // order in which AddColumn added them.
            var columns = _context.Column.AsQueryable().OrderBy(c => c.CreatedDate).ToList();
            List<Models.ItemView.ColumnItem> response = new List<Models.ItemView.ColumnItem>();

            foreach (var col in columns)
            {
                // Each default column gets isShow set to true.
                var item = new Models.ItemView.ColumnItem(col, isShow: true);
                response.Add(item);
            }

            return response;
        }

        public UserSettings SelectByUserId(string userId)
        {
            // Returns the first settings record of the user, or null if there is none.
            return GetQueryable().Where(t => t.UserId == userId).FirstOrDefault();
        }
        /// <summary>
        /// UpdateCustomColumn
        /// </summary>
        /// <param name="userCustomColumn"></param>
        /// <returns></returns>
        public int UpdateCustomColumn(UserCustomColumn userCustomColumn)
        {
            // Any exception during the lookup or the write gives 0; success gives 1.
            try
            {
                //kiem tra xem user da co trong DB chua
                var exist = _context.UserCustomColumn.AsQueryable().Where(ucc => ucc.UserId == userCustomColumn.UserId).FirstOrDefault();
                if (exist != null)
                {
                    //update
                    var update = Builders<UserCustomColumn>.Update
                       .Set(uc => uc.Columns, userCustomColumn.Columns);
                    // Only Columns is replaced on the existing record, which is matched by its own
                    // Id; the other fields of the incoming object are not written.
                    _context.UserCustomColumn.UpdateOne(uc => uc.Id == exist.Id, update);
                }
                else
                {
                    //insert
                    _context.UserCustomColumn.InsertOne(userCustomColumn);
                }
            }
            catch (Exception)
            {
                return 0;
            }
            return 1;
        }

    }

}
