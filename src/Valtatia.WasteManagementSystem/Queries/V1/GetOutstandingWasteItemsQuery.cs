/*
 * Lists active waste items that have no processed time, optionally for one tenant. A caller may
 * call SetParameters first to store a parsed tenant id in a field. DispatchAsync then builds one
 * query with the needed navigations, adds the tenant filter when that field is set, loads the rows
 * without tracking, and maps each entity into nested response objects.
 */
using Valtatia.WasteManagementSystem.CQRS.Queries;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;
using Microsoft.EntityFrameworkCore;

namespace Valtatia.WasteManagementSystem.Queries.V1;

public class GetOutstandingWasteItemsQuery : IDispatchableQuery<GetWasteItemsResponse>
{
    private readonly WasteManagementSystemContext _dbContext;
    /// <summary>
    /// Null means no tenant filter. Once a number is parsed, this class never resets it to null.
    /// </summary>
    private int? _tenantId;
    
    public GetOutstandingWasteItemsQuery(WasteManagementSystemContext dbContext)
    {
        _dbContext = dbContext;
    }

    /// <summary>
    /// An unparseable, null or empty tenant id leaves the filter unset, so items for every tenant
    /// are returned.
    /// </summary>
    public void SetParameters(string tenantId)
    {
        // Example: "42" sets the filter to 42, while "42a" or "4.2" fails to parse and leaves the
        // field as it was.
        if (int.TryParse(tenantId, out var id))
            this._tenantId = id;
    }

    /// <summary>
    /// Outstanding means active and not yet processed, that is, with no processed time.
    /// </summary>
    public async Task<GetWasteItemsResponse> DispatchAsync()
    {
        // The includes load each item's bin with its colour, its waste type and its tenant in the
        // same query, so the mapping can read them. The outstanding filter is in this base query,
        // so it applies with or without a tenant filter.
        var query = _dbContext.WasteItems
            .Include(x => x.WasteBin)
                .ThenInclude(x => x.BinColour)
            .Include(x => x.WasteType)
            .Include(x => x.Tenant)
            .Where(x => x.ProcessedTime == null && x.Active == true)
            .AsQueryable();
        
        // The tenant filter is only added when SetParameters parsed a number; calling
        // SetParameters again with bad input keeps the previous tenant.
        if (_tenantId.HasValue)
            query = query.Where(x => x.TenantId == _tenantId);

        // The query runs once here; everything after is in-memory projection of the loaded rows.
        var data = await query.AsNoTracking().ToArrayAsync();

        // Each navigation is null-checked before its nested response is built, so a missing bin,
        // colour, type, user or tenant gives a null object instead of an exception. No matching
        // rows gives an empty array.
        return new GetWasteItemsResponse()
        {
            WasteItems = data.Select(w => new GetWasteItemsResponse.WasteItemResponse
            {
                Id = w.Id,
                Active = w.Active,
                Comment = w.Comment,
                DisposalCharge = w.DisposalCharge,
                RecordedWeight = w.RecordedWeight,
                WasteBin = w.WasteBin == null ? null : new GetWasteItemsResponse.WasteBinResponse()
                {
                    Id = w.WasteBin.Id,
                    ShortCode = w.WasteBin.ShortCode,
                    Active = w.WasteBin.Active,
                    BinColour = w.WasteBin.BinColour == null ? null : new GetWasteItemsResponse.BinColourResponse()
                    {
                        Id = w.WasteBin.BinColour.Id,
                        Active = w.WasteBin.BinColour.Active,
                        Name = w.WasteBin.BinColour.Name,
                        UIBackground = w.WasteBin.BinColour.UIBackground,
                        UIForeground = w.WasteBin.BinColour.UIForeground
                    }
                },
                WasteType = w.WasteType == null ? null : new GetWasteItemsResponse.WasteItemTypeResponse()
                {
                    Id = w.WasteType.Id,
                    Active = w.WasteType.Active,
                    ByVolume = w.WasteType.ByVolume,
                    Name = w.WasteType.Name,
                    StandardCharge = w.WasteType.StandardCharge
                },
                ProcessedTime = w.ProcessedTime,
                ArrivalTime = w.ArrivalTime,
                ProcessedBy = w.ProcessedBy == null ? null : new GetWasteItemsResponse.UserResponse()
                {
                    Id = w.ProcessedBy.Id,
                    Username = w.ProcessedBy.Username
                },
                Tenant = w.Tenant == null ? null : new GetWasteItemsResponse.TenantResponse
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
