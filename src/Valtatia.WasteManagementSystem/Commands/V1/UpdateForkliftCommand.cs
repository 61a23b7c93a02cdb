/*
 * Patches one forklift record. After SetParameters supplies the id and the JSON Patch,
 * DispatchAsync finds the forklift and applies every operation while collecting any errors. Those
 * errors are returned together before validation runs. A patched forklift that fails its validator
 * is reported by throwing a ClientException. A valid one is saved, and zero written rows is
 * reported as 304.
 */
using Microsoft.AspNetCore.JsonPatch.SystemTextJson;
using FluentValidation;
using FluentValidation.Results;
using Valtatia.WasteManagementSystem.Domain;
using Valtatia.Api.Common.CQRS.Commands;
using System.Net;
using Valtatia.Api.Common.ResultObject;
using Valtatia.Api.Common.Exceptions;
namespace Valtatia.WasteManagementSystem.Commands.V1;

public class UpdateForkliftCommand(WasteManagementSystemContext dbContext, IValidator<Forklift> validator) : IDispatchableCommand
{
    private readonly WasteManagementSystemContext _dbContext = dbContext;
    private readonly IValidator<Forklift> _validator = validator;
    //record patch errors;
    private readonly List<CommandResultError> _patchErrorResults = new();
    private JsonPatchDocument _jsonPatchDocument;
    private int _id;
    public void SetParameters(int id, JsonPatchDocument jsonPatchDocument)
    {
        _jsonPatchDocument = jsonPatchDocument;
        _id = id;
    }



    public async Task<CommandResult> DispatchAsync()
    {
        Forklift? forkLift = await _dbContext.Forklifts.FindAsync(_id);
        if (forkLift is null)
        {
            return CommandResult.Fail(new RequestError
            ($"Forklift with Id {_id} was not updated it was not found.", HttpStatusCode.NotFound));
        }
        // ApplyTo reports each failing operation through the callback instead of throwing, so one
        // request can return several errors, each prefixed with the forklift id.
        _jsonPatchDocument.ApplyTo(forkLift, error =>
        {
            _patchErrorResults.Add(new PatchRequestError($"ForkliftId {forkLift.Id} {error.ErrorMessage}"));
        });


        //show all patch errors
        if (_patchErrorResults.Count > 0)
        {
            return CommandResult.Fail(_patchErrorResults);
        }
        // The asynchronous call lets the validator run async rules, which FluentValidation refuses
        // to run through the synchronous Validate method.
        ValidationResult validationResult = await _validator.ValidateAsync(forkLift);
        if (!validationResult.IsValid)
        {
            throw ClientException.CreateWithValidationResult(validationResult);
        }
        return await _dbContext.SaveChangesAsync() > 0
            ? CommandResult.Ok()
            : CommandResult.Fail(new RequestError($"Forklift with Id {forkLift.Id} was not updated.", HttpStatusCode.NotModified));

    }
}
