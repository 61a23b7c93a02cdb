/*
 * Soft-deletes a tenant. It looks the tenant up by primary key and returns a NotFound failure if
 * it is missing. Otherwise it sets Active to false and saves, so the tenant row is kept.
 */
using Valtatia.Api.Common.CQRS.Commands;
using Valtatia.Api.Common.ResultObject;
using System.Net;

namespace Valtatia.WasteManagementSystem.Commands.V1;

public class DeleteTenantCommand : IDispatchableCommand
{
    private readonly WasteManagementSystemContext _dbContext;
    private int _id;

    public DeleteTenantCommand(WasteManagementSystemContext dbContext)
    {
        _dbContext = dbContext;
    }

    public void SetParameters(int id)
    {
        _id = id;
    }

    public async Task<CommandResult> DispatchAsync()
    {
        var tenant = await _dbContext.Tenants.FindAsync(_id);
        if(tenant == null)
        {
            return CommandResult.Fail(new RequestError($"Tenant with Id {_id} was not deleted because it was not found.", HttpStatusCode.NotFound));
        }

        // Only the tenant's own flag is cleared. Forklifts and bins that hold this tenant's id are
        // left as they are.
        tenant.Active = false;

        var result = await _dbContext.SaveChangesAsync();

        // Zero written rows, as when the tenant was already inactive, becomes a NotModified
        // failure.
        return result > 0 ? CommandResult.Ok() : CommandResult.Fail(new RequestError($"Tenant with Id {tenant.Id} was not deleted.", HttpStatusCode.NotModified));
    }
}
