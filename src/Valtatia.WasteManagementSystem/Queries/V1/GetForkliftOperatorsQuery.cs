/*
 * Lists the users allowed to operate forklifts as id and username pairs for selection elsewhere.
 * The active, username and permission filters all run in the database, and only the two fields are
 * copied out.
 */
using Valtatia.WasteManagementSystem.CQRS.Queries;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;
using Microsoft.EntityFrameworkCore;

namespace Valtatia.WasteManagementSystem.Queries.V1;

public class GetForkliftOperatorsQuery : IDispatchableQuery<GetForkliftOperatorsResponse>
{
    private readonly WasteManagementSystemContext _dbContext;
    
    public GetForkliftOperatorsQuery(WasteManagementSystemContext dbContext)
    {
        _dbContext = dbContext;
    }

    /// <summary>
    /// Lists active users holding the CanOperateForklift permission, excluding the ValtatiaAdmin
    /// account by exact username match.
    /// </summary>
    public async Task<GetForkliftOperatorsResponse> DispatchAsync()
    {
        // The permission test compares the stored PermissionId with the enum value cast to int.
        // The enum's numeric values must therefore match the ids held in the permission rows, or
        // no user passes the filter.
        var users = await _dbContext.ApplicationUsers
            .Include(u => u.ApplicationUserPermissions)
            .Where(u => u.Active && u.Username != "ValtatiaAdmin" && u.ApplicationUserPermissions.Any(p => p.PermissionId == (int)Contracts.v1.DataTypes.PermissionsEnum.CanOperateForklift))
            .ToListAsync();

        // When no user qualifies, ForkliftOperators is an empty array rather than null.
        return new GetForkliftOperatorsResponse() {
            ForkliftOperators = users.Select(u => new GetForkliftOperatorResponse {
                Id = u.Id,
                Username = u.Username
            }).ToArray()
        };
    }
}
