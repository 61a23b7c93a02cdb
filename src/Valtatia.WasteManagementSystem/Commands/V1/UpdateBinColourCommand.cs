/*
 * Applies a JSON Patch to one bin colour and saves it once it passes validation. SetParameters
 * supplies the id and the patch before DispatchAsync runs. A missing colour gives 404. Patch
 * errors are gathered through the ApplyTo callback and returned as one failed result, and a
 * validation failure is thrown as a ClientException.
 */
using Valtatia.Api.Common.CQRS.Commands;
using Valtatia.Api.Common.ResultObject;
using Valtatia.WasteManagementSystem.Domain;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.AspNetCore.JsonPatch.SystemTextJson;
using System.Net;
using Valtatia.Api.Common.Exceptions;

namespace Valtatia.WasteManagementSystem.Commands.V1;

public class UpdateBinColourCommand(WasteManagementSystemContext dbContext, IValidator<BinColour> validator) : IDispatchableCommand
{
    private readonly WasteManagementSystemContext _dbContext = dbContext;
    private readonly IValidator<BinColour> _validator = validator;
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
        // FindAsync returns an entity the context already tracks without querying; otherwise it
        // loads the row by primary key.
        BinColour? binColour = await _dbContext.BinColours.FindAsync(_id);
        if (binColour is null)
        {
            return CommandResult.Fail(new RequestError($"Bin Colour with Id {_id} was not found.", HttpStatusCode.NotFound));
        }
        _jsonPatchDocument.ApplyTo(binColour, error =>
        {
            _patchErrorResults.Add(new PatchRequestError($"BinColourId {binColour.Id} {error.ErrorMessage}"));
        });


        //show all patch errors
        if (_patchErrorResults.Count > 0)
        {
            return CommandResult.Fail(_patchErrorResults);
        }
        // Validation runs on the patched entity, so it checks the values the patch produced rather
        // than the patch document itself.
        ValidationResult validationResult = _validator.Validate(binColour);
        if(!validationResult.IsValid)
        {
            throw ClientException.CreateWithValidationResult(validationResult);
        }
        // A save that writes no rows, such as a patch that sets every value to what it already
        // was, yields a 304 failure instead of Ok.
        return await _dbContext.SaveChangesAsync() > 0
            ? CommandResult.Ok()
            : CommandResult.Fail(new RequestError($"Bin Colour with Id {binColour.Id} was not updated.", HttpStatusCode.NotModified));

    }
}
