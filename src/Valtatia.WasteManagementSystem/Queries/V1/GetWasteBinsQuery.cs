/*
 * Lists waste bins with their tenant and bin colour, optionally limited to one tenant.
 * SetParameters parses a tenant id from a string. DispatchAsync adds a tenant filter only when
 * that parsing succeeded, then runs the query without tracking and maps each bin in memory. When
 * no filter was set, all bins are returned, whether active or inactive.
 */
using Valtatia.WasteManagementSystem.CQRS.Queries;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;
using Microsoft.EntityFrameworkCore;

namespace Valtatia.WasteManagementSystem.Queries.V1;

public class GetWasteBinsQuery : IDispatchableQuery<GetWasteBinsResponse>
{
    private WasteManagementSystemContext _dbContext;
    private int? _tenantId;

    public GetWasteBinsQuery(WasteManagementSystemContext dbContext)
    {
        _dbContext = dbContext;
    }

    /// <summary>
    /// The filter is set only when the string parses as an int. For example, "12" filters to tenant
    /// 12, while "abc", an empty string or null leaves the filter unset so that every bin is
    /// returned. A later call with an unparsable value keeps an id set by an earlier call.
    /// </summary>
    public void SetParameters(string tenantId)
    {
        if (int.TryParse(tenantId, out var tenantIdValue))
        {
            _tenantId = tenantIdValue;
        }
    }

    public async Task<GetWasteBinsResponse> DispatchAsync()
    {
        // AsQueryable types the variable as IQueryable, so it can be reassigned with the Where
        // below and still run as a single SQL query.
        var wasteBins = _dbContext.WasteBins
            .Include(x => x.Tenant)
            .Include(x => x.BinColour)
            .AsQueryable();

        if (_tenantId.HasValue)
        {
            wasteBins = wasteBins.Where(x => x.TenantId == _tenantId);
        }

        var wasteBinsResult = await wasteBins.AsNoTracking().ToArrayAsync();
        
        return new GetWasteBinsResponse
        {
            WasteBins = wasteBinsResult.Select(x => new GetWasteBinResponse
            {
                Id = x.Id,
                Rfid = x.Rfid,

                BinColour = x.BinColour is null ? null : new GetWasteBinResponse.BinColourResponse
                {
                    Id = x.BinColour.Id,
                    Name = x.BinColour.Name,
                    UIBackground = x.BinColour.UIBackground,
                    UIForeground = x.BinColour.UIForeground,
                },

                ShortCode = x.ShortCode,

                Tenant = x.Tenant is null ? null : new GetWasteBinResponse.TenantResponse
                {
                    Id = x.Tenant.Id,
                    Name = x.Tenant.Name,
                },
                
                DateIssued = x.DateIssued,

                Active = x.Active,

            }).ToArray() };
    }
}
