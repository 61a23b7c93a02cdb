/*
 * Looks up one tenant by the id given to SetParameters and maps it to a response without tracking.
 * If SetParameters is never called, the id stays 0. DispatchAsync returns null when no tenant
 * matches, even though the declared type is non-nullable, so callers have to check the result.
 */
using Valtatia.WasteManagementSystem.CQRS.Queries;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;
using Microsoft.EntityFrameworkCore;

namespace Valtatia.WasteManagementSystem.Queries.V1;

public class GetTenantQuery : IDispatchableQuery<GetTenantResponse>
{
    private WasteManagementSystemContext _dbContext;
    private int _id;

    public GetTenantQuery(WasteManagementSystemContext dbContext)
    {
        _dbContext = dbContext;
    }

    public void SetParameters(int id)
    {
        _id = id;
    }
    public async Task<GetTenantResponse> DispatchAsync()
    {
        var tenant = await _dbContext.Tenants
            .AsNoTracking()
            .FirstOrDefaultAsync(x => x.Id == _id);

        return tenant is null ? null! : new GetTenantResponse
        {
            Id = tenant.Id,
            Name = tenant.Name,
            ShortName = tenant.ShortName,
            ClientCode = tenant.ClientCode,
            LeaseCode = tenant.LeaseCode,
            Billable = tenant.Billable,
            Active = tenant.Active,
        };
    }
}
