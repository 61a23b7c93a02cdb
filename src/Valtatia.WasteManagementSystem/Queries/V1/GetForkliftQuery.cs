/*
 * Fetches one forklift and its tenant by id in a single untracked query and maps both into a
 * nested response. It returns null when no forklift matches. SetParameters must supply the id
 * before DispatchAsync runs.
 */
using Valtatia.WasteManagementSystem.CQRS.Queries;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;
using Microsoft.EntityFrameworkCore;

namespace Valtatia.WasteManagementSystem.Queries.V1;

public class GetForkliftQuery : IDispatchableQuery<GetForkliftResponse>
{
    private readonly WasteManagementSystemContext _dbContext;
    private int _id;
    
    public GetForkliftQuery(WasteManagementSystemContext dbContext)
    {
        _dbContext = dbContext;
    }

    public void SetParameters(int id)
    {
        _id = id;
    }

    public async Task<GetForkliftResponse?> DispatchAsync()
    {
        var forklift = await _dbContext.Forklifts.AsNoTracking()
            .Include(x => x.Tenant)
            .FirstOrDefaultAsync(x => x.Id == _id);
        // The tenant block reads forklift.Tenant without a null check, so it relies on every
        // matched forklift having a related tenant row loaded by the Include.
        return forklift == null ? null : new GetForkliftResponse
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
        };
    }

}
