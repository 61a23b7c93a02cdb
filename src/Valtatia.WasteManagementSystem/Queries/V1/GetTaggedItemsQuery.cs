/*
 * Resolves the RFID tag strings currently held by an injected aging list into active forklifts and
 * active waste bins. DispatchAsync reads the list and passes it to the static LookupRfids, which
 * can also be called directly with any context and tag list. Each tag is matched against forklifts
 * first and against waste bins only if no forklift matched. A tag therefore lands in at most one
 * of the two result arrays, and entries keep the list's order.
 */
using Valtatia.WasteManagementSystem.CQRS.Queries;
using Valtatia.WasteManagementSystem.Domain;
using Valtatia.WasteManagementSystem.RfidProcessing;
using Microsoft.EntityFrameworkCore;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;

namespace Valtatia.WasteManagementSystem.Queries.V1;

public class GetTaggedItemsQuery : IDispatchableQuery<GetTaggedItemsResponse>
{
    private WasteManagementSystemContext _dbContext;
    private IAgingList _agingList;

    public GetTaggedItemsQuery(WasteManagementSystemContext dbContext, IAgingList agingList)
    {
        _dbContext = dbContext;
        _agingList = agingList;
    }

    public async Task<GetTaggedItemsResponse> DispatchAsync()
    {
        List<string> rfids = _agingList.GetList();
        return await LookupRfids(_dbContext, rfids);
    }

    public static async Task<GetTaggedItemsResponse> LookupRfids(WasteManagementSystemContext dbContext, List<string> rfids)
    {
        List<GetForkliftResponse> forkliftResponses = [];
        List<GetWasteBinResponse> wasteBinResponses = [];

        // These queries are only defined here and are not executed. Each FirstOrDefault in the
        // loop sends its own database query, so n tags cost up to 2n round trips. Inactive
        // forklifts and bins are never matched.
        var forklifts = dbContext.Forklifts
            .Include(f => f.Tenant)
            .AsNoTracking()
            .Where(f => f.Active == true);

        var wasteBins = dbContext.WasteBins
            .Include(b => b.Tenant)
            .Include(b => b.BinColour)
            .AsNoTracking()
            .Where(b => b.Active == true);

        // Tags are not de-duplicated, so a tag that appears twice in the list produces two
        // identical entries.
        foreach (var rfid in rfids)
        {
            // If several active forklifts share a tag, whichever row the database returns first is
            // used.
            var forklift = forklifts.FirstOrDefault(f => f.Rfid == rfid);
            
            if (forklift is not null)
            {
                forkliftResponses.Add(new GetForkliftResponse
                {
                    Id = forklift.Id,
                    Rfid = forklift.Rfid,
                    Registration = forklift.Registration,

                    Tenant = new GetForkliftResponse.TenantResponse
                    {
                        Id = forklift.Tenant.Id,
                        Name = forklift.Tenant.Name,
                        ShortName = forklift.Tenant.ShortName,
                    },

                    Active = forklift.Active,
                });
                // Skipping the bin lookup keeps a tag that matched a forklift from also producing
                // a bin.
                continue;
            }

            var wasteBin = wasteBins.FirstOrDefault(b => b.Rfid == rfid);

            if (wasteBin is not null)
            {
                wasteBinResponses.Add(new GetWasteBinResponse
                {
                    Id = wasteBin.Id,
                    Rfid = wasteBin.Rfid,

                    BinColour = wasteBin.BinColour is null ? null : new GetWasteBinResponse.BinColourResponse
                    {
                        Id = wasteBin.BinColour.Id,
                        Name = wasteBin.BinColour.Name,
                        UIBackground = wasteBin.BinColour.UIBackground,
                        UIForeground = wasteBin.BinColour.UIForeground,
                    },

                    ShortCode = wasteBin.ShortCode,

                    Tenant = wasteBin.Tenant is null ? null : new GetWasteBinResponse.TenantResponse
                    {
                        Id = wasteBin.Tenant.Id,
                        Name = wasteBin.Tenant.Name,
                    },

                    DateIssued = wasteBin.DateIssued,
                    
                    Active = wasteBin.Active,
                });
                continue;
            }
        }

        // Tags that match neither a forklift nor a bin are dropped without notice, and either
        // array may be empty.
        return new GetTaggedItemsResponse
        {
            Forklifts = [.. forkliftResponses],
            WasteBins = [.. wasteBinResponses],
        };
    }
}
