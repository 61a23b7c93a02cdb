/*
 * Looks up one bin colour by id in a read-only query and maps it to a response, or returns null
 * when no row has that id. SetParameters must run before DispatchAsync; otherwise the id stays at
 * its default of zero.
 */
using Valtatia.WasteManagementSystem.CQRS.Queries;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;
using Microsoft.EntityFrameworkCore;

namespace Valtatia.WasteManagementSystem.Queries.V1;

public class GetBinColourQuery : IDispatchableQuery<GetBinColourResponse>
{
    private readonly WasteManagementSystemContext _dbContext;
    private int _id;
    
    public GetBinColourQuery(WasteManagementSystemContext dbContext)
    {
        _dbContext = dbContext;
    }

    public void SetParameters(int id)
    {
        _id = id;
    }

    public async Task<GetBinColourResponse?> DispatchAsync()
    {
        // AsNoTracking fits here because the entity is only read and copied into the response,
        // never saved back.
        var colour = await _dbContext.BinColours.AsNoTracking().FirstOrDefaultAsync(x => x.Id == _id);
        return colour == null ? null : new GetBinColourResponse
        {
            Id = colour.Id,
            Name = colour.Name,
            UIBackground = colour.UIBackground,
            UIForeground = colour.UIForeground,
            Active = colour.Active
        };
    }
}
