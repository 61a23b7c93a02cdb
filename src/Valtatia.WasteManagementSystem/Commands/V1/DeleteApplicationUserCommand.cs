/*
 * Soft-deletes a user. DispatchAsync finds the user by primary key and returns NotFound if none
 * exists. Otherwise it sets Active to false and saves, so the row stays in the database.
 */
using Valtatia.Api.Common.CQRS.Commands;
using Valtatia.Api.Common.ResultObject;
using System.Net;

namespace Valtatia.WasteManagementSystem.Commands.V1;

public class DeleteApplicationUserCommand : IDispatchableCommand
{
    private readonly WasteManagementSystemContext _dbContext;
    private int _id;

    public DeleteApplicationUserCommand(WasteManagementSystemContext dbContext)
    {
        _dbContext = dbContext;
    }

    public void SetParameters(int id)
    {
        _id = id;
    }

    public async Task<CommandResult> DispatchAsync()
    {
        // FindAsync can return an entity the context already tracks without querying the database.
        var user = await _dbContext.ApplicationUsers.FindAsync(_id);
        if(user == null)
        {
            return CommandResult.Fail(new RequestError($"User with Id {_id} was not deleted because it was not found.", HttpStatusCode.NotFound));
        }

        user.Active = false;

        var result = await _dbContext.SaveChangesAsync();

        // If the user was already inactive, snapshot change tracking sees no change and writes
        // nothing, so NotModified is returned.
        return result > 0 ? CommandResult.Ok() : CommandResult.Fail(new RequestError($"User with Id {user.Id} was not deleted.", HttpStatusCode.NotModified));
    }
}
