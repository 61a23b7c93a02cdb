/*
 * Gives an application user a new random password. SetParameters supplies the id. DispatchAsync
 * throws a ClientException when no user has that id, generates the password and stores only its
 * hash. The plain value is exposed through NewPassword for the caller to read after dispatch.
 */
using Valtatia.Api.Common.CQRS.Commands;
using Valtatia.Api.Common.Exceptions;
using Valtatia.Api.Common.ResultObject;
using Valtatia.WasteManagementSystem.Domain;
using Valtatia.WasteManagementSystem.Services;
using Microsoft.EntityFrameworkCore;
using System.Net;
using System.Security.Cryptography;

namespace Valtatia.WasteManagementSystem.Commands.V1;

public class ResetApplicationUserPasswordCommand(WasteManagementSystemContext dbContext) : IDispatchableCommand
{
    private readonly WasteManagementSystemContext _dbContext = dbContext;
    private int _id;

    /// <summary>
    /// The random password that DispatchAsync sets, for the administrator to hand to the user.
    /// </summary>
    public string NewPassword { get; private set; }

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

        // Produces sixteen lowercase hex characters from the cryptographic generator. NewPassword
        // is set before the save, so callers should read it only when the result is Ok.
        NewPassword = RandomNumberGenerator.GetHexString(16, true);
        user.HashedPassword = AuthService.HashPassword(user, NewPassword);
        

        return await _dbContext.SaveChangesAsync() > 0
            ? CommandResult.Ok()
            : CommandResult.Fail
            (new RequestError($"Password was not Updated.", HttpStatusCode.NotModified));

    }
}
