/*
 * Firebase tokens for users, looked up by user id, by token, or by both.
 */
using Models;
using System.Collections.Generic;

namespace Repository.IRepository
{
    public interface IUserFirebaseTokenRepository: IRepository<UserFirebaseToken>
    {
        List<UserFirebaseToken> GetByUserId(string userId);
        
        UserFirebaseToken GetByToken(string token);
        
        UserFirebaseToken GetByUserAndToken(string userId, string token);
    }
}
