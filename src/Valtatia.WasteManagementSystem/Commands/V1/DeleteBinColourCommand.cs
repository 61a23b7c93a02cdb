/*
 * Soft-deletes a bin colour. The colour is looked up by primary key, and a NotFound failure is
 * returned if it is missing. Otherwise Active is set to false and the change is saved, so the row
 * remains.
 */
using Valtatia.Api.Common.CQRS.Commands;
using Valtatia.Api.Common.ResultObject;
using System.Net;

namespace Valtatia.WasteManagementSystem.Commands.V1;

public class DeleteBinColourCommand : IDispatchableCommand
{
    private readonly WasteManagementSystemContext _dbContext;
    private int _id;

    public DeleteBinColourCommand(WasteManagementSystemContext dbContext)
    {
        _dbContext = dbContext;
    }

    public void SetParameters(int id)
    {
        _id = id;
    }

    public async Task<CommandResult> DispatchAsync()
    {
        var binColour = await _dbContext.BinColours.FindAsync(_id);
        if(binColour == null)
        {
            return CommandResult.Fail(new RequestError($"Bin Colour with Id {_id} was not deleted because it was not found.", HttpStatusCode.NotFound));
        }

        // Only the flag changes, so rows that refer to this colour keep their link.
        binColour.Active = false;

        var result = await _dbContext.SaveChangesAsync();

        // Zero written rows, for example when the colour was already inactive, gives a NotModified
        // failure.
        return result > 0 ? CommandResult.Ok() : CommandResult.Fail(new RequestError($"Bin Colour with Id {binColour.Id} was not deleted.", HttpStatusCode.NotModified));
    }
}
