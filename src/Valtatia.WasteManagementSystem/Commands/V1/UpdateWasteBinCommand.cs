/*
 * Patches one waste bin and keeps its issue date in step with its tenant. SetParameters supplies
 * the id and the patch. DispatchAsync loads the bin and returns 404 if it is missing. Before
 * applying the patch, it rewrites the patch so any tenant change also sets or clears DateIssued.
 * Patch errors are returned together, validation failures are thrown as a ClientException, and a
 * valid bin is saved.
 */
using Microsoft.AspNetCore.JsonPatch.SystemTextJson;
using FluentValidation;
using FluentValidation.Results;
using Valtatia.WasteManagementSystem.Domain;
using Valtatia.Api.Common.CQRS.Commands;
using System.Net;
using Valtatia.Api.Common.ResultObject;
using Valtatia.Api.Common.Exceptions;
using Microsoft.EntityFrameworkCore;

namespace Valtatia.WasteManagementSystem.Commands.V1;

public class UpdateWasteBinCommand(WasteManagementSystemContext dbContext, IValidator<WasteBin> validator) : IDispatchableCommand
{
    private readonly WasteManagementSystemContext _dbContext = dbContext;
    private readonly IValidator<WasteBin> _validator = validator;
    //record patch errors;
    private readonly List<CommandResultError> _patchErrorResults = new();
/*the property names field does not matter for the patch json document                                                  */
    private JsonPatchDocument _jsonPatchDocument;
    private int _id;
    public void SetParameters(int id,JsonPatchDocument jsonPatchDocument)
    {
        _jsonPatchDocument = jsonPatchDocument;
        _id = id;
    }

    public async Task<CommandResult> DispatchAsync()
    {
        WasteBin? wasteBin = await _dbContext.WasteBins.FirstOrDefaultAsync(x => x.Id == _id);
        if (wasteBin is null)
        {
            return CommandResult.Fail(new RequestError($"Waste Bin with Id {_id} was not updated it was not found.", HttpStatusCode.NotFound));
        }
        //set issue date
       var tenantIdOp = _jsonPatchDocument.Operations.Find(o => o.path.ToLower() == $"/{nameof(WasteBin.TenantId).ToLower()}");
        if(tenantIdOp is not null)
        {
            var o = _jsonPatchDocument.Operations.Find(o => o.path.ToLower() == $"/{nameof(WasteBin.DateIssued).ToLower()}");
            if (o is null)
            {
                // The arguments are op, path, from and value; the value is filled in by the
                // branches below.
                o = new Microsoft.AspNetCore.JsonPatch.SystemTextJson.Operations.Operation("replace", $"/{nameof(WasteBin.DateIssued)}", null, null);
                _jsonPatchDocument.Operations.Add(o);
            }
            // A tenant operation with no value, such as a remove or a replace with null, unissues
            // the bin, so DateIssued is cleared even if the client sent a date.
            if(tenantIdOp.value is null)
            {
                o.value = null;
            }else if (o.value is null)
            {
                // A date the client supplied is kept; otherwise the bin is stamped with the
                // current time. For example, [{op:replace, path:/tenantId, value:5}] gains
                // {op:replace, path:/DateIssued, value:now}.
                o.value = DateTimeOffset.Now;
            }
        }
        _jsonPatchDocument.ApplyTo(wasteBin, error =>
        {
            _patchErrorResults.Add(new PatchRequestError($"WasteBinId {wasteBin.Id} {error.ErrorMessage}"));
        });


        //show all patch errors
        if (_patchErrorResults.Count > 0)
        {
            return CommandResult.Fail(_patchErrorResults);
        }
        
        ValidationResult validationResult = await _validator.ValidateAsync(wasteBin);
        if (!validationResult.IsValid)
        {
            throw ClientException.CreateWithValidationResult(validationResult);
        }
        return await _dbContext.SaveChangesAsync() > 0
            ? CommandResult.Ok()
            : CommandResult.Fail(new RequestError($"Waste Bin with Id {wasteBin.Id} was not updated.", HttpStatusCode.NotModified));

    }
}
