/*
 * Soft-deletes a waste bin. DispatchAsync finds the bin by primary key and returns a NotFound
 * failure if it is absent. Otherwise it sets Active to false and saves, so the row stays stored.
 */
using Valtatia.Api.Common.CQRS.Commands;
using Valtatia.Api.Common.ResultObject;
using System.Net;

namespace Valtatia.WasteManagementSystem.Commands.V1;

public class DeleteWasteBinCommand : IDispatchableCommand
{
    private readonly WasteManagementSystemContext _dbContext;
    private int _id;

    public DeleteWasteBinCommand(WasteManagementSystemContext dbContext)
    {
        _dbContext = dbContext;
    }

    public void SetParameters(int id)
    {
        _id = id;
    }

    public async Task<CommandResult> DispatchAsync()
    {
        // FindAsync checks entities the context already tracks before it queries the database.
        var wasteBin = await _dbContext.WasteBins.FindAsync(_id);
        if(wasteBin == null)
        {
            return CommandResult.Fail(new RequestError($"Waste Bin with Id {_id} was not deleted because it was not found.", HttpStatusCode.NotFound));
        }

        wasteBin.Active = false;

        var result = await _dbContext.SaveChangesAsync();

        // If the bin was already inactive, nothing counts as modified, SaveChangesAsync returns 0,
        // and NotModified is reported.
        return result > 0 ? CommandResult.Ok() : CommandResult.Fail(new RequestError($"Waste Bin with Id {wasteBin.Id} was not deleted.", HttpStatusCode.NotModified));
    }
}
