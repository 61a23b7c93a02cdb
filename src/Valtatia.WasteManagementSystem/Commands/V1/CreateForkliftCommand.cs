/*
 * Creates a forklift for a tenant. DispatchAsync builds an active Forklift from the RFID,
 * registration and tenant id in the stored request. It awaits validation of the entity, throws a
 * ClientException if that fails, and then saves. SetParameters must be called before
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

public class CreateForkliftCommand : IDispatchableCommand
{
    private readonly WasteManagementSystemContext _dbContext;
    private readonly IValidator<Forklift> _createValidator;
    private CreateForkliftRequest _createForkliftRequest;

    public CreateForkliftCommand(WasteManagementSystemContext dbContext, IValidator<Forklift> validator)
    {
        _dbContext = dbContext;
        _createValidator = validator;
    }

    public void SetParameters(CreateForkliftRequest createForkliftRequest)
    {
        _createForkliftRequest = createForkliftRequest;
    }

    public async Task<CommandResult> DispatchAsync()
    {
        var forkLift = new Forklift
        {
            Rfid = _createForkliftRequest.Rfid,
            Registration = _createForkliftRequest.Registration,
            TenantId = _createForkliftRequest.TenantId,
            Active = true,
        };

        // Validation is awaited because FluentValidation's synchronous Validate throws when a
        // validator contains asynchronous rules.
        var validationResult = await _createValidator.ValidateAsync(forkLift);
        if(!validationResult.IsValid)
        {
            throw ClientException.CreateWithValidationResult(validationResult);
        }

        _dbContext.Forklifts.Add(forkLift);

        var result = await _dbContext.SaveChangesAsync();

        // SaveChangesAsync returning zero means no row was inserted, so NotModified is reported.
        return result > 0 ? CommandResult.Ok() : CommandResult.Fail(new RequestError("Forklift was not created.", HttpStatusCode.NotModified));
    }
}
