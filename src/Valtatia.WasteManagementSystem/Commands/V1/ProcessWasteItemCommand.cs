/*
 * Applies a JSON Patch to one waste item, then releases the bin that item was linked to.
 * SetParameters must run first to supply the id and the patch. DispatchAsync loads the item with
 * its tenant and bin and returns 404 if it is absent. It collects every patch error and returns
 * them together, clears the linked bin's tenant and issue date, validates the patched item and
 * saves. Validation failures are thrown as a ClientException rather than returned as a failed
 * result.
 */
using Valtatia.Api.Common.CQRS.Commands;
using Valtatia.Api.Common.ResultObject;
using Valtatia.WasteManagementSystem.Domain;
using FluentValidation;
using FluentValidation.Results;
using Microsoft.AspNetCore.JsonPatch.SystemTextJson;
using Microsoft.EntityFrameworkCore;
using System.Net;
using Microsoft.Extensions.DependencyInjection;
using Valtatia.Api.Common.Exceptions;

namespace Valtatia.WasteManagementSystem.Commands.V1;

/// <summary>
/// The validator is resolved by the key WasteItemUpdateValidator, so an IValidator&lt;WasteItem&gt;
/// registered without that key does not satisfy this constructor.
/// </summary>
public class ProcessWasteItemCommand(WasteManagementSystemContext dbContext, [FromKeyedServices("WasteItemUpdateValidator")]IValidator<WasteItem> validator) : IDispatchableCommand
{
   private readonly WasteManagementSystemContext _dbContext = dbContext;
   private readonly IValidator<WasteItem> _validator = validator;
    //record patch errors;
    private readonly List<CommandResultError> _patchErrorResults = new();
    /*the property names field does not matter for the patch json document                                                  */
    private JsonPatchDocument _jsonPatchDocument;
    private int _id;
    public void SetParameters(int id, JsonPatchDocument jsonPatchDocument)
    {
       _jsonPatchDocument = jsonPatchDocument;
        _id = id;
    }



    public async Task<CommandResult> DispatchAsync()
    {
        // WasteBin is included so the release step below has a loaded bin entity to change.
        WasteItem? wasteItem = await _dbContext.WasteItems.
           Include(x => x.Tenant).
           Include(x => x.WasteBin).
           FirstOrDefaultAsync(x => x.Id == _id);
        if (wasteItem is null)
        {
            return CommandResult.Fail(new RequestError($"Waste Item with Id {_id} was not found.", HttpStatusCode.NotFound));
        }
        _jsonPatchDocument.ApplyTo(wasteItem, error =>
        {
            _patchErrorResults.Add(new PatchRequestError($"WasteItemId {wasteItem.Id} {error.ErrorMessage}"));
        });

        //show all patch errors
        if (_patchErrorResults.Count > 0)
        {
            return CommandResult.Fail(_patchErrorResults);
        }
        //if the wasteitem has an assigned bin discard the allocation of the bin
        if(wasteItem.WasteBin is not null)
        {
            // Both fields are cleared together so the bin reads as unissued, and they are written
            // by the same SaveChangesAsync as the item.
            wasteItem.WasteBin.TenantId = null;
            wasteItem.WasteBin.DateIssued = null;
        }

        ValidationResult validationResult = await _validator.ValidateAsync(wasteItem);
        if (!validationResult.IsValid)
        {
            throw ClientException.CreateWithValidationResult(validationResult);
        }
        return await _dbContext.SaveChangesAsync() > 0
            ? CommandResult.Ok()
            : CommandResult.Fail(new RequestError($"Waste Item with Id {wasteItem.Id} was not updated.", HttpStatusCode.NotModified));

    }
}
