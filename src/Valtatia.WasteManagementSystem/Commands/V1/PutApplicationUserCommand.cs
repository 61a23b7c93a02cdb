/*
 * Replaces an application user's active flag and full permission set. After SetParameters supplies
 * the id and request, DispatchAsync loads the user with its current permission links and returns
 * 404 when the user is missing. It updates Active for every account except the one named
 * ValtatiaAdmin. It then removes every existing permission link, adds one link per requested
 * permission and saves all of it in one call.
 */
using Valtatia.Api.Common.CQRS.Commands;
using Valtatia.Api.Common.ResultObject;
using Valtatia.WasteManagementSystem.Contracts.v1.Request;
using Valtatia.WasteManagementSystem.Domain;
using Microsoft.EntityFrameworkCore;
using System.Net;

namespace Valtatia.WasteManagementSystem.Commands.V1;

public class PutApplicationUserCommand(WasteManagementSystemContext dbContext) : IDispatchableCommand
{
    private readonly WasteManagementSystemContext _dbContext = dbContext;
    private PutApplicationUserRequest _request;
    private int _id;
    public void SetParameters(int id, PutApplicationUserRequest request)
    {
        _request = request;
        _id = id;
    }



    public async Task<CommandResult> DispatchAsync()
    {
        ApplicationUser? record = await _dbContext.ApplicationUsers.
           Include(x => x.ApplicationUserPermissions).
           FirstOrDefaultAsync(x => x.Id == _id);
        if (record is null)
        {
            return CommandResult.Fail(new RequestError($"Application User with Id {_id} was not found.", HttpStatusCode.NotFound));
        }

        //prevent initial user admin from being deactivated
        if (record.Username != "ValtatiaAdmin")
        {
            record.Active = _request.Active;
        }

        // Permissions are replaced, not merged. An empty Permissions list leaves the user with
        // none, and a permission kept in the request is deleted and added again as a new row.
        _dbContext.ApplicationUserPermission.RemoveRange(record.ApplicationUserPermissions);

        _request.Permissions.ForEach(rp =>
        {
            ApplicationUserPermission userPermission = new ApplicationUserPermission() { ApplicationUserId = record.Id, PermissionId = rp.PermissionId };
            record.ApplicationUserPermissions.Add(userPermission);
        });

        return await _dbContext.SaveChangesAsync() > 0
            ? CommandResult.Ok()
            : CommandResult.Fail
            (new RequestError($"Application User with Id {record.Id} was not updated.", HttpStatusCode.NotModified));

    }
}
