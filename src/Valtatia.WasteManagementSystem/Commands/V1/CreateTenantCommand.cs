/*
 * Creates a tenant. The stored request's name, short name, client and lease codes and the billable
 * flag are copied into a new active Tenant. The entity is validated synchronously, a
 * ClientException is thrown if that fails, and then it is saved. SetParameters must run before
 * DispatchAsync.
 */
using Valtatia.Api.Common.CQRS.Commands;
using Valtatia.Api.Common.Exceptions;
using Valtatia.Api.Common.ResultObject;
using Valtatia.WasteManagementSystem.Contracts.v1.Request;
using Valtatia.WasteManagementSystem.Domain;
using FluentValidation;
using System.Net;

namespace Valtatia.WasteManagementSystem.Commands.V1;

public class CreateTenantCommand : IDispatchableCommand
{
    private readonly WasteManagementSystemContext _dbContext;
    private readonly IValidator<Tenant> _createValidator;
    private CreateTenantRequest _createTenantRequest;

    public CreateTenantCommand(WasteManagementSystemContext dbContext, IValidator<Tenant> validator)
    {
        _dbContext = dbContext;
        _createValidator = validator;
    }

    public void SetParameters(CreateTenantRequest createTenantRequest)
    {
        _createTenantRequest = createTenantRequest;
    }

    public async Task<CommandResult> DispatchAsync()
    {
        // Active is always set to true here, whatever the request holds. Deactivation happens only
        // through the delete command.
        var tenant = new Tenant
        {
            Name = _createTenantRequest.Name,
            ShortName = _createTenantRequest.ShortName,
            ClientCode = _createTenantRequest.ClientCode,
            LeaseCode = _createTenantRequest.LeaseCode,
            Billable = _createTenantRequest.Billable,
            Active = true,
        };

        // The validator sees the Tenant entity, not the request. Its errors become a
        // ClientException.
        var validationResult = _createValidator.Validate(tenant);
        if(!validationResult.IsValid)
        {
            throw ClientException.CreateWithValidationResult(validationResult);
        }

        _dbContext.Tenants.Add(tenant);

        var result = await _dbContext.SaveChangesAsync();

        // Zero written rows is turned into a NotModified failure instead of Ok.
        return result > 0 ? CommandResult.Ok() : CommandResult.Fail(new RequestError("Tenant was not created.", HttpStatusCode.NotModified));
    }
}
