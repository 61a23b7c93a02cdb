using Valtatia.WasteManagementSystem.CQRS.Queries;
using Valtatia.WasteManagementSystem.Contracts.v1;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;
using Microsoft.EntityFrameworkCore;

namespace Valtatia.WasteManagementSystem.Queries.V1
{
    public class GetApplicationUserQuery : IDispatchableQuery<GetApplicationUserResponse>
    {
        private WasteManagementSystemContext _dbContext;

        private int _id;

        public GetApplicationUserQuery(WasteManagementSystemContext dbContext)
        {
            _dbContext = dbContext;
        }

        /// <summary>
        /// Must be called before DispatchAsync, or the lookup uses id 0.
        /// </summary>
        public void SetParameters(int id)
        {
            _id = id;
        }

        public async Task<GetApplicationUserResponse?> DispatchAsync()
        {
            // The query is read-only and untracked, and it returns null when no user has the id.
            var user = await _dbContext.ApplicationUsers.AsNoTracking().FirstOrDefaultAsync(x => x.Id == _id);
            // The hashed password is included in the response, so callers see it.
            return user == null ? null : new GetApplicationUserResponse
            {
                Id = user.Id,
                Username = user.Username,
                HashedPassword = user.HashedPassword,
                Active = user.Active
            };
        }
    }
}
