/*
 * Changes a user's password. SetParameters stores the request, and DispatchAsync then loads the
 * user by Id, checks the old password with AuthService, stores a new hash and saves. SetParameters
 * must run first, because _request stays null until it does.
 */
using Valtatia.Api.Common.CQRS.Commands;
using Valtatia.Api.Common.ResultObject;
using Valtatia.WasteManagementSystem.Contracts.v1.Request;
using Valtatia.WasteManagementSystem.Services;
using Microsoft.EntityFrameworkCore;
using System.Net;

namespace Valtatia.WasteManagementSystem.Commands.V1;

public class ChangeApplicationUserPasswordCommand : IDispatchableCommand
{
    private readonly WasteManagementSystemContext _dbContext;
    private ChangeApplicationUserPasswordRequest _request;

    public ChangeApplicationUserPasswordCommand(WasteManagementSystemContext dbContext)
    {
        _dbContext = dbContext;
    }

    public void SetParameters(ChangeApplicationUserPasswordRequest request)
    {
        _request = request;
    }

    public async Task<CommandResult> DispatchAsync()
    {
        var user = await _dbContext.ApplicationUsers.FirstOrDefaultAsync(u => u.Id == _request.Id);
        if (user == null)
        {
            // A missing user and a wrong old password both throw the same "Bad request" message,
            // so the response does not say which check failed.
            throw new Api.Common.Exceptions.ClientException("Bad request");
        }

        if (!AuthService.VerifyPassword(user, _request.OldPassword))
        {
            throw new Api.Common.Exceptions.ClientException("Bad request");
        }

        user.HashedPassword = AuthService.HashPassword(user, _request.NewPassword);

        var result = await _dbContext.SaveChangesAsync();

        // SaveChangesAsync returns how many entries were written. Zero comes back as a NotModified
        // failure instead of Ok.
        return result > 0 ? CommandResult.Ok() : CommandResult.Fail(new RequestError("Password was not Updated.", HttpStatusCode.NotModified));
    }
}
