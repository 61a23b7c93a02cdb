using Valtatia.Api.Common.CQRS.Commands;
using Valtatia.Api.Common.Exceptions;
using Valtatia.Api.Common.ResultObject;
using Valtatia.WasteManagementSystem.Domain;
using Valtatia.WasteManagementSystem.Services;
using Microsoft.EntityFrameworkCore;
using System.Net;

namespace Valtatia.WasteManagementSystem.Commands.V1;

public class ResetApplicationUserPasswordCommand(WasteManagementSystemContext dbContext) : IDispatchableCommand
{
    private readonly WasteManagementSystemContext _dbContext = dbContext;
    private int _id;
    public void SetParameters(int id)
    {
        _id = id;
    }



    public async Task<CommandResult> DispatchAsync()
    {
        ApplicationUser? user = await _dbContext.ApplicationUsers.
           FirstOrDefaultAsync(u => u.Id == _id);
        if (user is null)
        {
            throw new ClientException("Bad request");
        }

        user.HashedPassword = AuthService.HashPassword(user, "password");
        

        return await _dbContext.SaveChangesAsync() > 0
            ? CommandResult.Ok()
            : CommandResult.Fail
            (new RequestError($"Password was not Updated.", HttpStatusCode.NotModified));

    }
}
