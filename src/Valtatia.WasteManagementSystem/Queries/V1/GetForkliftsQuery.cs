/*
 * Lists forklifts with their tenants, optionally narrowed to one tenant. SetParameters takes the
 * tenant id as text and stores it only if it parses as an integer. DispatchAsync then adds the
 * filter and runs one untracked query, mapping each row like the single-forklift query does.
 */
using Valtatia.WasteManagementSystem.CQRS.Queries;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;
using Microsoft.EntityFrameworkCore;

namespace Valtatia.WasteManagementSystem.Queries.V1;

public class GetForkliftsQuery : IDispatchableQuery<GetForkliftsResponse>
{
    private readonly WasteManagementSystemContext _dbContext;
    private int? _tenantId;

    public GetForkliftsQuery(WasteManagementSystemContext dbContext)
    {
        _dbContext = dbContext;
    }

    /// <summary>
    /// Text that fails to parse, such as null, empty or "abc", leaves _tenantId null, so all
    /// tenants' forklifts are returned. For example, "7" limits the list to tenant 7.
    /// </summary>
    public void SetParameters(string tenantId)
    {
        if (int.TryParse(tenantId, out var id))
            this._tenantId = id;
    }

    public async Task<GetForkliftsResponse> DispatchAsync()
    {
        var query = _dbContext.Forklifts
            .Include(x => x.Tenant)
            .AsQueryable();

        // The query is only being composed here. The optional Where becomes part of the same SQL
        // that ToArrayAsync runs.
        if (_tenantId.HasValue)
            query = query.Where(x => x.TenantId == _tenantId);

        var forklifts = await query
            .AsNoTracking()
            .ToArrayAsync();

        return new GetForkliftsResponse()
        {
            Forklifts = forklifts.Select(forklift => new GetForkliftResponse
            {
                Id = forklift.Id,
                Rfid = forklift.Rfid,
                Registration = forklift.Registration,
                Tenant = new GetForkliftResponse.TenantResponse
                {
                    Id = forklift.Tenant.Id,
                    Name = forklift.Tenant.Name,
                    ShortName = forklift.Tenant.ShortName
                },
                Active = forklift.Active
            }).ToArray()
        };
    }
}
