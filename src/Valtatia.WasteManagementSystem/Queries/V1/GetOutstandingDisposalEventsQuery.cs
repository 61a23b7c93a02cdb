/*
 * Reads every active disposal event that has started but is not finalised, optionally narrowed to
 * one tenant, and maps each into a response with its users, tenant and waste items, along with
 * their bins, bin colours and types. SetParameters stores the tenant filter. DispatchAsync builds
 * the EF Core query, loads the results untracked and projects them in memory, using
 * GetWasteItemResponses for each item list.
 */
using Valtatia.WasteManagementSystem.Contracts.v1.Response;
using Valtatia.WasteManagementSystem.CQRS.Queries;
using Valtatia.WasteManagementSystem.Domain;
using Microsoft.EntityFrameworkCore;
using FluentResults;

namespace Valtatia.WasteManagementSystem.Queries.V1;


public class GetOutstandingDisposalEventsQuery(WasteManagementSystemContext dbContext) : IDispatchableQuery<GetDisposalEventsResponse>
{
    private WasteManagementSystemContext _dbContext = dbContext;
    private int? _tenantId = null;

    /// <summary>
    /// A string that does not parse as an integer, null included, leaves the filter unset; for
    /// example "12" restricts results to tenant 12, while "abc" returns events for all tenants.
    /// </summary>
    public void SetParameters(string tenantId)
    {
        if (int.TryParse(tenantId, out var tenantIdInt))
        {
            _tenantId = tenantIdInt;
        }
    }

    public async Task<GetDisposalEventsResponse> DispatchAsync()
    {
        // The includes load the navigations the mapping below reads; Tenant must be loaded because
        // its fields are read without a null check.
        var getDisposalEventsQuery = _dbContext.DisposalEvents
            .Include(x => x.WasteItems)
                .ThenInclude(x => x.WasteBin)
                    .ThenInclude(x => x.BinColour)
            .Include(x => x.WasteItems.Where(wi => wi.ProcessedById == null))
                .ThenInclude(x => x.WasteType)
            .Include(x => x.StartedBy)
            .Include(x => x.FinalisedBy)
            .Include(x => x.Tenant)
            //StartedDateTime has a value and FinalisedDateTime is null
            .Where(x => x.StartedDateTime != null && x.FinalisedDateTime == null && x.Active == true);

        if (_tenantId.HasValue)
        {
            // The tenant condition is appended only when parsing succeeded, so otherwise the
            // database query carries no tenant condition at all.
            getDisposalEventsQuery = getDisposalEventsQuery.Where(x => x.TenantId == _tenantId);
        }
        
        // The entities are only projected into response objects and never saved, so change
        // tracking is not needed.
        var disposalEventWithItems = await getDisposalEventsQuery
            .AsNoTracking()
            .ToArrayAsync();

        return new GetDisposalEventsResponse()
        {
            DisposalEvents = [.. disposalEventWithItems.Select(x =>
                new GetDisposalEventsResponse.DisposalEventResponse
                {
                    Id = x.Id,
                    Active = x.Active,
                    FinalisedDateTime = x.FinalisedDateTime,
                    StartDateTime = x.StartedDateTime,
                    StartedBy = new GetDisposalEventsResponse.UserResponse()
                    {
                        Id = x.StartedById,
                        Username = x.StartedBy?.Username
                    },
                    FinalisedBy = x.FinalisedBy == null ? null : new GetDisposalEventsResponse.UserResponse()
                    {
                        Id = x.FinalisedById,
                        Username = x.FinalisedBy.Username
                    },
                    WasteItems = GetWasteItemResponses(x.WasteItems),
                    Tenant = new GetDisposalEventsResponse.TenantResponse()
                    {
                        Id = x.TenantId,
                        Name = x.Tenant.Name,
                        ShortName = x.Tenant.ShortName,
                        Billable = x.Tenant.Billable,
                        Active = x.Tenant.Active
                    }
                })]
        };
    }

    /// <summary>
    /// Maps loaded waste items to response objects in the list's order, returning null for any bin,
    /// bin colour or waste type that was not loaded.
    /// </summary>
    private static GetDisposalEventsResponse.WasteItemResponse[] GetWasteItemResponses(List<WasteItem> wasteItems)
    {
        var wasteItemResponses = wasteItems.Select(x => new GetDisposalEventsResponse.WasteItemResponse()
        {
            Id = x.Id,
            Active = x.Active,
            Comment = x.Comment,
            DisposalCharge = x.DisposalCharge,
            ItemCount = x.ItemCount,
            RecordedWeight = x.RecordedWeight,
            WasteBin = x.WasteBin == null ? null : new GetDisposalEventsResponse.WasteBinResponse()
            {
                Id = x.WasteBin.Id,
                ShortCode = x.WasteBin.ShortCode,
                Active = x.WasteBin.Active,
                BinColour = x.WasteBin.BinColour == null ? null : new GetDisposalEventsResponse.BinColourResponse()
                {
                    Id = x.WasteBin.BinColour.Id,
                    Active = x.WasteBin.BinColour.Active,
                    Name = x.WasteBin.BinColour.Name,
                    UIBackground = x.WasteBin.BinColour.UIBackground,
                    UIForeground = x.WasteBin.BinColour.UIForeground,
                }
            },
            WasteType = x.WasteType == null ? null : new GetDisposalEventsResponse.WasteItemTypeResponse()
            {
                Id = x.WasteType.Id,
                Active = x.WasteType.Active,
                ByVolume = x.WasteType.ByVolume,
                Name = x.WasteType.Name,
                StandardCharge = x.WasteType.StandardCharge
            },
        });
        return wasteItemResponses.ToArray();
    }
}
