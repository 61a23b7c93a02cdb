/*
 * Fetches one waste bin by the id given to SetParameters, loading its tenant and bin colour in the
 * same query without tracking, and maps it to a response. If SetParameters is never called, the id
 * defaults to 0. When no bin matches, the method returns null despite the non-nullable return
 * type.
 */
using Valtatia.WasteManagementSystem.CQRS.Queries;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;
using Microsoft.EntityFrameworkCore;

namespace Valtatia.WasteManagementSystem.Queries.V1;

public class GetWasteBinQuery : IDispatchableQuery<GetWasteBinResponse>
{
    private WasteManagementSystemContext _dbContext;
    private int _id;
    public GetWasteBinQuery(WasteManagementSystemContext dbContext)
    {
        _dbContext = dbContext;
    }

    public void SetParameters(int id)
    {
        _id = id;
    }
    public async Task<GetWasteBinResponse> DispatchAsync()
    {
        var wasteBin = await _dbContext.WasteBins
            .Include(x => x.Tenant)
            .Include(x => x.BinColour)
            .AsNoTracking()
            .FirstOrDefaultAsync(x => x.Id == _id);

        // A bin with no colour or tenant gets a null sub-object rather than an error. The tenant
        // part carries only the id and name.
        return wasteBin is null ? null! : new GetWasteBinResponse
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
        };
    }
}
