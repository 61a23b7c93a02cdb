/*
 * Loads every bin colour, active and inactive, in one untracked read. Each row maps to the same
 * item shape the single-colour query returns, wrapped in a collection response.
 */
using Valtatia.WasteManagementSystem.CQRS.Queries;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;
using Microsoft.EntityFrameworkCore;

namespace Valtatia.WasteManagementSystem.Queries.V1;

public class GetBinColoursQuery : IDispatchableQuery<GetBinColoursResponse>
{
    private readonly WasteManagementSystemContext _dbContext;
    
    public GetBinColoursQuery(WasteManagementSystemContext dbContext)
    {
        _dbContext = dbContext;
    }

    public async Task<GetBinColoursResponse> DispatchAsync()
    {
        // ToArrayAsync runs the SQL and loads all rows first; the Select below then builds the
        // response objects in memory. An empty table gives an empty array rather than null.
        var colours = await _dbContext.BinColours
            .AsNoTracking()
            .ToArrayAsync();

        return new GetBinColoursResponse {
            BinColours = colours.Select(x => new GetBinColourResponse{
                Id = x.Id,
                Name = x.Name,
                UIBackground = x.UIBackground,
                UIForeground = x.UIForeground,
                Active = x.Active
            }).ToArray()
        };
    }
}
