/*
 * Reports the bins that are currently issued, meaning active bins with a tenant assigned. The bins
 * are loaded with their colour and tenant in one untracked query. Each bin becomes a row with
 * nested colour and tenant objects carrying the display colours and tenant billing flag.
 */
using Valtatia.WasteManagementSystem.CQRS.Queries;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;
using Microsoft.EntityFrameworkCore;

namespace Valtatia.WasteManagementSystem.Queries.V1;

public class GetIssuedWasteBinsReportQuery : IDispatchableQuery<GetIssuedWasteBinsReportResponse>
{
    private readonly WasteManagementSystemContext _dbContext;

    public GetIssuedWasteBinsReportQuery(WasteManagementSystemContext dbContext)
    {
        _dbContext = dbContext;
    }

    public async Task<GetIssuedWasteBinsReportResponse> DispatchAsync()
    {
        var data = await _dbContext.WasteBins
            .AsNoTracking()
            .Include(x => x.BinColour)
            .Include(x => x.Tenant)
            .Where(x => x.TenantId != null && x.Active == true)
            .ToArrayAsync();

        return new GetIssuedWasteBinsReportResponse()
        {
            Rows = data.Select(w => new GetIssuedWasteBinsReportResponse.IssuedWasteBinsReportRow
            {
                Id = w.Id,
                Active = w.Active,
                ShortCode = w.ShortCode,
                DateIssued = w.DateIssued,
                BinColour = w.BinColour == null ? null : new GetIssuedWasteBinsReportResponse.BinColourResponse
                {
                    Id = w.BinColour.Id,
                    Active = w.BinColour.Active,
                    Name = w.BinColour.Name,
                    UIBackground = w.BinColour.UIBackground,
                    UIForeground = w.BinColour.UIForeground,
                },
                Tenant = w.Tenant == null ? null : new GetIssuedWasteBinsReportResponse.TenantResponse
                {
                    Id = w.Tenant.Id,
                    Name = w.Tenant.Name,
                    ShortName = w.Tenant.ShortName,
                    Billable = w.Tenant.Billable,
                    Active = w.Tenant.Active
                }
            }).ToArray()
        };
    }
}
