/*
 * Builds the permission list from the PermissionsEnum declaration rather than the database. It
 * emits one entry per enum member, with the member's integer as Id and its name as Label.
 */
using Valtatia.WasteManagementSystem.CQRS.Queries;
using Valtatia.WasteManagementSystem.Contracts.v1.DataTypes;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;

namespace Valtatia.WasteManagementSystem.Queries.V1;

public class GetPermissionsQuery : IDispatchableQuery<GetPermissionsResponse>
{
    /// <summary>
    /// Nothing is awaited, so the task completes synchronously. Adding an enum member adds an entry
    /// without any other change.
    /// </summary>
    public async Task<GetPermissionsResponse> DispatchAsync()
    {
        return new GetPermissionsResponse
        {
            Permissions = [
                ..Enum.GetValues<PermissionsEnum>().Select(x => new GetPermissionResponse {
                    Id = (int)x,
                    Label = x.ToString()
                })
            ]
        };
    }
}
