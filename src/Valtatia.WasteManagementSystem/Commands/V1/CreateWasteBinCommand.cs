/*
 * Creates a waste bin. DispatchAsync builds an active WasteBin from the RFID, tenant id, bin
 * colour id and short code in the stored request. It awaits validation, throws a ClientException
 * on failure, and then saves. SetParameters must be called before DispatchAsync.
 */
using Valtatia.Api.Common.CQRS.Commands;
using Valtatia.Api.Common.Exceptions;
using Valtatia.Api.Common.ResultObject;
using Valtatia.WasteManagementSystem.Contracts.v1.Request;
using Valtatia.WasteManagementSystem.Domain;
using FluentValidation;
using System.Net;

namespace Valtatia.WasteManagementSystem.Commands.V1;

public class CreateWasteBinCommand : IDispatchableCommand
{
    private readonly WasteManagementSystemContext _dbContext;
    private readonly IValidator<WasteBin> _createValidator;
    private CreateWasteBinRequest _createWasteBinRequest;

    public CreateWasteBinCommand(WasteManagementSystemContext dbContext, IValidator<WasteBin> validator)
    {
        _dbContext = dbContext;
        _createValidator = validator;
    }

    public void SetParameters(CreateWasteBinRequest createWasteBinRequest)
    {
        _createWasteBinRequest = createWasteBinRequest;
    }

    public async Task<CommandResult> DispatchAsync()
    {
        // The tenant and colour are linked only by their ids. No related entities are loaded here.
        var wasteBin = new WasteBin
        {
            Rfid = _createWasteBinRequest.Rfid,
            TenantId = _createWasteBinRequest.TenantId,
            BinColourId = _createWasteBinRequest.BinColourId,
            ShortCode = _createWasteBinRequest.ShortCode,
            Active = true,
        };

        // ValidateAsync is used, so asynchronous validator rules can run. The synchronous Validate
        // would throw on them.
        var validationResult = await _createValidator.ValidateAsync(wasteBin);
        if(!validationResult.IsValid)
        {
            throw ClientException.CreateWithValidationResult(validationResult);
        }

        _dbContext.WasteBins.Add(wasteBin);

        var result = await _dbContext.SaveChangesAsync();

        // A save that writes nothing is returned as a NotModified failure.
        return result > 0 ? CommandResult.Ok() : CommandResult.Fail(new RequestError("Waste Bin was not created.", HttpStatusCode.NotModified));
    }
}
