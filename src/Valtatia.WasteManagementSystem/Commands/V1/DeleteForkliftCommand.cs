/*
 * Soft-deletes a forklift. DispatchAsync finds it by primary key and returns a NotFound failure if
 * it is absent. Otherwise it clears Active and saves instead of removing the row.
 */
using Valtatia.Api.Common.CQRS.Commands;
using Valtatia.Api.Common.ResultObject;
using System.Net;

namespace Valtatia.WasteManagementSystem.Commands.V1;

public class DeleteForkliftCommand : IDispatchableCommand
{
    private readonly WasteManagementSystemContext _dbContext;
    private int _id;

    public DeleteForkliftCommand(WasteManagementSystemContext dbContext)
    {
        _dbContext = dbContext;
    }

    public void SetParameters(int id)
    {
        _id = id;
    }

    public async Task<CommandResult> DispatchAsync()
    {
        var forkLift = await _dbContext.Forklifts.FindAsync(_id);
        if(forkLift == null)
        {
            return CommandResult.Fail(new RequestError($"Forklift with Id {_id} was not deleted because it was not found.", HttpStatusCode.NotFound));
        }

        // Setting false on a forklift that is already inactive leaves the entity unchanged under
        // EF Core's default snapshot tracking.
        forkLift.Active = false;

        var result = await _dbContext.SaveChangesAsync();

        // In that case SaveChangesAsync returns 0 and the result is a NotModified failure.
        return result > 0 ? CommandResult.Ok() : CommandResult.Fail(new RequestError($"Forklift with Id {forkLift.Id} was not deleted.", HttpStatusCode.NotModified));
    }
}
