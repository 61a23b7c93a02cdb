/*
 * Soft-deletes a waste type. It looks the type up by primary key and returns a NotFound failure if
 * there is none. Otherwise it sets Active to false and saves, leaving the row in place.
 */
using Valtatia.Api.Common.CQRS.Commands;
using Valtatia.Api.Common.ResultObject;
using System.Net;

namespace Valtatia.WasteManagementSystem.Commands.V1;

public class DeleteWasteTypeCommand : IDispatchableCommand
{
    private readonly WasteManagementSystemContext _dbContext;
    private int _id;

    public DeleteWasteTypeCommand(WasteManagementSystemContext dbContext)
    {
        _dbContext = dbContext;
    }

    public void SetParameters(int id)
    {
        _id = id;
    }

    public async Task<CommandResult> DispatchAsync()
    {
        var wasteType = await _dbContext.WasteTypes.FindAsync(_id);
        if(wasteType == null)
        {
            return CommandResult.Fail(new RequestError($"Waste Type with Id {_id} was not deleted because it was not found.", HttpStatusCode.NotFound));
        }

        // The row is not removed. Clearing this flag is the whole of the delete.
        wasteType.Active = false;

        var result = await _dbContext.SaveChangesAsync();

        // A type that was already inactive yields no written rows, so the result is a NotModified
        // failure instead of Ok.
        return result > 0 ? CommandResult.Ok() : CommandResult.Fail(new RequestError($"Waste Type with Id {wasteType.Id} was not deleted.", HttpStatusCode.NotModified));
    }
}
