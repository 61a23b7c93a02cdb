/*
 * Reads every application user with their permission assignments and each assigned permission in
 * one read-only query, then maps them into a response listing each user's id, username, active
 * flag and permission ids and labels.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Valtatia.WasteManagementSystem.CQRS.Queries;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;
using Microsoft.EntityFrameworkCore;

namespace Valtatia.WasteManagementSystem.Queries.V1
{
    public class GetApplicationUsersQuery : IDispatchableQuery<GetApplicationUsersResponse>
    {
        private readonly WasteManagementSystemContext dbContext;
        public GetApplicationUsersQuery(WasteManagementSystemContext dbContext)
        {
            this.dbContext = dbContext;
        }
        public async Task<GetApplicationUsersResponse> DispatchAsync()
        {
            // AsNoTracking suits a read whose results are only projected. The Include and
            // ThenInclude chain loads the join rows and their Permission in the same query, so the
            // mapping below can read Label.
            var applicationUsers = await dbContext.ApplicationUsers
                .AsNoTracking()
                .Include(x => x.ApplicationUserPermissions)
                .ThenInclude(x => x.Permission)
                .ToArrayAsync();

            return new GetApplicationUsersResponse
            {
                ApplicationUsers = applicationUsers.Select(u => new GetApplicationUserResponse
                {
                    Id = u.Id,
                    Username = u.Username,
                    Permissions = u.ApplicationUserPermissions.Select(up => new GetPermissionResponse
                    {
                        Id = up.PermissionId,
                        Label = up.Permission.Label
                    }).ToList(),
                    Active = u.Active
                }).ToArray()
            };
        }
    }
}
