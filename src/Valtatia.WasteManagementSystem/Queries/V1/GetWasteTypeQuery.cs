/*
 * Fetches one waste type by the id given to SetParameters, reading it without tracking and without
 * related data. The id defaults to 0 if SetParameters is never called. A missing id yields null
 * despite the non-nullable return type.
 */
using Valtatia.WasteManagementSystem.CQRS.Queries;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;
using Microsoft.EntityFrameworkCore;

namespace Valtatia.WasteManagementSystem.Queries.V1;

public class GetWasteTypeQuery : IDispatchableQuery<GetWasteTypeResponse>
{
    private WasteManagementSystemContext _dbContext;
    private int _id;

    public GetWasteTypeQuery(WasteManagementSystemContext dbContext)
    {
        _dbContext = dbContext;
    }

    public void SetParameters(int id)
    {
        _id = id;
    }
    public async Task<GetWasteTypeResponse> DispatchAsync()
    {
        var wasteType = await _dbContext.WasteTypes.AsNoTracking().FirstOrDefaultAsync(x => x.Id == _id);
        return wasteType is null ? null! : new GetWasteTypeResponse { Id = wasteType.Id, Name = wasteType.Name, ByVolume = wasteType.ByVolume, StandardCharge = wasteType.StandardCharge, Active = wasteType.Active };
    }
}
