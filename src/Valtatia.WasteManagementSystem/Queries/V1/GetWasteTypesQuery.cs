/*
 * Reads every waste type, inactive ones included, from the database and returns them as an array
 * of response items.
 */
using Valtatia.WasteManagementSystem.CQRS.Queries;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;
using Microsoft.EntityFrameworkCore;

namespace Valtatia.WasteManagementSystem.Queries.V1;

public class GetWasteTypesQuery : IDispatchableQuery<GetWasteTypesResponse>
{
   private readonly WasteManagementSystemContext _dbContext;
   public GetWasteTypesQuery(WasteManagementSystemContext dbContext)
   {
      _dbContext = dbContext;
   }

   public async Task<GetWasteTypesResponse> DispatchAsync() 
   {
      // No tracking is needed because the rows are only read and copied; an empty table gives an
      // empty array.
      var wasteTypes = await _dbContext.WasteTypes
         .AsNoTracking()
         .ToArrayAsync();
      // Mapping runs in memory after the query has finished.
      return new GetWasteTypesResponse
      {
         WasteTypes = wasteTypes.Select(x => new GetWasteTypeResponse
         {
            Id = x.Id,
            Name = x.Name,
            ByVolume = x.ByVolume,
            StandardCharge = x.StandardCharge,
            Active = x.Active
         }).ToArray()
      };
   }
}
