/*
 * Patches one tenant and saves it when the result is valid. SetParameters supplies the id and the
 * patch. DispatchAsync loads the tenant with a database query and returns 404 if it is missing. It
 * applies the patch while collecting all operation errors and returns them as one failed result.
 * Otherwise it validates the tenant and saves it.
 */
using Microsoft.AspNetCore.JsonPatch.SystemTextJson;
using FluentValidation;
using FluentValidation.Results;
using Valtatia.WasteManagementSystem.Domain;
using Valtatia.Api.Common.CQRS.Commands;
using System.Net;
using Valtatia.Api.Common.ResultObject;
using Microsoft.EntityFrameworkCore;
using Valtatia.Api.Common.Exceptions;
namespace Valtatia.WasteManagementSystem.Commands.V1;

public class UpdateTenantCommand(WasteManagementSystemContext dbContext, IValidator<Tenant> validator) : IDispatchableCommand
{
    private readonly WasteManagementSystemContext _dbContext = dbContext;
    private readonly IValidator<Tenant> _validator = validator;
    //record patch errors;
    private readonly List<CommandResultError> _patchErrorResults = new();
    /*the property names field == value does not matter for the patch operation                                                  */
    private JsonPatchDocument _jsonPatchDocument;
    private int _id;
    public void SetParameters(int id, JsonPatchDocument jsonPatchDocument)
    {
        _jsonPatchDocument = jsonPatchDocument;
        _id = id;
    }



    public async Task<CommandResult> DispatchAsync()
    {
        // Unlike FindAsync, this always queries the database, but it still returns the tracked
        // instance, so the patch changes are detected on save.
        Tenant? tenant = await _dbContext.Tenants.FirstOrDefaultAsync(x => x.Id == _id);
        if (tenant is null)
        {
            return CommandResult.Fail(new RequestError($"Tenant with Id {_id} was not updated it was not found.", HttpStatusCode.NotFound));
        }
        _jsonPatchDocument.ApplyTo(tenant, error =>
        {
            // Each error names the tenant id, so a caller can tell which record a message came
            // from.
            _patchErrorResults.Add(new PatchRequestError($"TenantId {tenant.Id} {error.ErrorMessage}"));
        });


        //show all patch errors
        if (_patchErrorResults.Count > 0)
        {
            return CommandResult.Fail(_patchErrorResults);
        }
        ValidationResult validationResult = await _validator.ValidateAsync(tenant);
        if (!validationResult.IsValid)
        {
            // Invalid patched values are thrown, not returned, so this call reaches no save and
            // the caller's exception handling forms the response.
            throw ClientException.CreateWithValidationResult(validationResult);
        }
        return await _dbContext.SaveChangesAsync() > 0
            ? CommandResult.Ok()
            : CommandResult.Fail
            (new RequestError($"Tenant with Id {tenant.Id} was not updated.", HttpStatusCode.NotModified));
    }
}
