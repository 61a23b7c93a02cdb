/*
 * Returns waste items that have been processed, optionally limited to a window of processing
 * times, with each item's bin, bin colour, waste type, tenant and processing user nested in the
 * response. A caller builds the query with a context and may call SetParameters to set the window.
 * DispatchAsync then builds one EF Core query, runs it without change tracking and maps the
 * entities to response objects in memory. If SetParameters is never called, both bounds stay null
 * and every processed item is returned.
 */
using Valtatia.WasteManagementSystem.CQRS.Queries;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;
using Microsoft.EntityFrameworkCore;

namespace Valtatia.WasteManagementSystem.Queries.V1;

public class GetCompletedWasteItemsQuery : IDispatchableQuery<GetWasteItemsResponse>
{
    private WasteManagementSystemContext _dbContext;
    private DateTimeOffset? _startDate;
    private DateTimeOffset? _endDate;

    public GetCompletedWasteItemsQuery(WasteManagementSystemContext dbContext)
    {
        _dbContext = dbContext;
    }

    /// <summary>
    /// Widens the given dates to whole days. The start is cut to midnight, and the end becomes
    /// midnight of the following day, which is used as an exclusive bound. For example, 3 March
    /// 14:00 to 5 March 09:00 becomes 3 March 00:00 up to 6 March 00:00, so all of 5 March is
    /// included. The DateTime values reach the DateTimeOffset fields through the implicit
    /// conversion, which takes its offset from each value's Kind.
    /// </summary>
    public void SetParameters(DateTime startDate, DateTime endDate)
    {
        _startDate = startDate.Date;
        _endDate = endDate.Date.AddDays(1);
    }

    public async Task<GetWasteItemsResponse> DispatchAsync()
    {
        // The query remains an IQueryable until ToArrayAsync, so the date filters added below
        // become part of the same SQL statement. The Includes load every navigation that the
        // mapping reads. Only rows with a ProcessedTime are treated as completed.
        var wasteItems = _dbContext.WasteItems
            .Include(x => x.WasteBin).ThenInclude(x => x.BinColour)
            .Include(x => x.WasteType)
            .Include(x => x.Tenant)
            .Include(x => x.ProcessedBy)
            .Where(x => x.ProcessedTime != null);

        if (_startDate.HasValue)
        {
            wasteItems = wasteItems.Where(x => x.ProcessedTime >= _startDate);
        }
        
        if (_endDate.HasValue)
        {
            // The strict less-than pairs with the next-midnight end set in SetParameters.
            wasteItems = wasteItems.Where(x => x.ProcessedTime < _endDate);
        }
        
        var wasteItemsResult = await wasteItems.AsNoTracking().ToArrayAsync();
            
        // Each navigation is checked for null, so an item with a missing bin, colour, type, user
        // or tenant gets a null sub-object instead of throwing.
        return new GetWasteItemsResponse
        {
            WasteItems = wasteItemsResult.Select(w => new GetWasteItemsResponse.WasteItemResponse
            {
                Id = w.Id,
                WasteBin = w.WasteBin is null ? null : new GetWasteItemsResponse.WasteBinResponse
                {
                    Id = w.WasteBin.Id,
                    ShortCode = w.WasteBin.ShortCode,
                    Active = w.WasteBin.Active,
                    BinColour = w.WasteBin.BinColour is null ? null : new GetWasteItemsResponse.BinColourResponse
                    {
                        Id = w.WasteBin.BinColour.Id,
                        Active = w.WasteBin.BinColour.Active,
                        Name = w.WasteBin.BinColour.Name,
                        UIBackground = w.WasteBin.BinColour.UIBackground,
                        UIForeground = w.WasteBin.BinColour.UIForeground,
                    },
                },
                WasteType = w.WasteType is null ? null : new GetWasteItemsResponse.WasteItemTypeResponse
                {
                    Id = w.WasteType.Id,
                    Active = w.WasteType.Active,
                    ByVolume = w.WasteType.ByVolume,
                    Name = w.WasteType.Name,
                    StandardCharge = w.WasteType.StandardCharge,
                },
                Comment = w.Comment,
                DisposalCharge = w.DisposalCharge,
                NumberOfLoads = w.NumberOfLoads,
                ProcessedBy = w.ProcessedBy is null ? null : new GetWasteItemsResponse.UserResponse
                {
                    Id = w.ProcessedBy.Id,
                    Username = w.ProcessedBy.Username,
                },
                ProcessedTime = w.ProcessedTime,
                RecordedWeight = w.RecordedWeight,
                ArrivalTime = w.ArrivalTime,
                Tenant = w.Tenant is null ? null : new GetWasteItemsResponse.TenantResponse
                {
                    Id = w.Tenant.Id,
                    Name = w.Tenant.Name,
                    ShortName = w.Tenant.ShortName,
                    Billable = w.Tenant.Billable,
                    Active = w.Tenant.Active,
                },
                Active = w.Active,
            }).ToArray() };
    }
}
