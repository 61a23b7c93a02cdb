/*
 * Loads one application user together with their permission labels and maps it to a response,
 * returning null when no user has the requested id.
 */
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
        /// Must be called before DispatchAsync; without it, _id stays 0 and the lookup searches for
        /// id 0.
        /// </summary>
        public void SetParameters(int id)
        {
            _id = id;
        }

        public async Task<GetApplicationUserResponse?> DispatchAsync()
        {
            // Permissions are loaded through the join rows, and each join row becomes one entry
            // pairing the permission id with its label.
            var user = await _dbContext.ApplicationUsers.AsNoTracking()
                .Include(x => x.ApplicationUserPermissions).ThenInclude(x => x.Permission)
                .FirstOrDefaultAsync(x => x.Id == _id);
            // The hashed password stays out of the response.
            return user == null ? null : new GetApplicationUserResponse
            {
                Id = user.Id,
                Username = user.Username,
                Permissions = user.ApplicationUserPermissions.Select(up => new GetPermissionResponse { Id = up.PermissionId, Label = up.Permission.Label }).ToList(),
                Active = user.Active
            };
        }
    }
}
