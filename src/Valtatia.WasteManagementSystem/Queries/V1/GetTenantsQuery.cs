/*
 * Loads every tenant, with no filter or ordering and without change tracking. Each tenant is
 * mapped to the same GetTenantResponse shape that the single-tenant query returns, and the results
 * are wrapped in one array. An empty table yields an empty array.
 */
using Valtatia.WasteManagementSystem.CQRS.Queries;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;
using Microsoft.EntityFrameworkCore;

namespace Valtatia.WasteManagementSystem.Queries.V1;

public class GetTenantsQuery : IDispatchableQuery<GetTenantsResponse>
{
    private WasteManagementSystemContext _dbContext;

    public GetTenantsQuery(WasteManagementSystemContext dbContext)
    {
        _dbContext = dbContext;
    }

    public async Task<GetTenantsResponse> DispatchAsync()
    {
        var tenants = await _dbContext.Tenants.AsNoTracking().ToArrayAsync();
        return new GetTenantsResponse { Tenants = tenants.Select(x => new GetTenantResponse { Id = x.Id, Name = x.Name, ShortName = x.ShortName, ClientCode = x.ClientCode, LeaseCode = x.LeaseCode, Billable = x.Billable, Active = x.Active }).ToArray() };
    }
}
