/*
 * Creates a bin colour from a request. SetParameters stores the request, and DispatchAsync copies
 * its name and UI colours into a new active entity. It validates the entity, throwing on failure,
 * and then saves it. A save that writes no rows becomes a NotModified failure.
 */
using Valtatia.Api.Common.CQRS.Commands;
using Valtatia.Api.Common.Exceptions;
using Valtatia.Api.Common.ResultObject;
using Valtatia.WasteManagementSystem.Contracts.v1.Request;
using Valtatia.WasteManagementSystem.Domain;
using FluentValidation;
using System.Net;

namespace Valtatia.WasteManagementSystem.Commands.V1;

public class CreateBinColourCommand : IDispatchableCommand
{
    private readonly WasteManagementSystemContext _dbContext;
    private readonly IValidator<BinColour> _createValidator;
    private CreateBinColourRequest _createBinColourRequest;

    public CreateBinColourCommand(WasteManagementSystemContext dbContext, IValidator<BinColour> validator)
    {
        _dbContext = dbContext;
        _createValidator = validator;
    }

    public void SetParameters(CreateBinColourRequest createBinColourRequest)
    {
        _createBinColourRequest = createBinColourRequest;
    }

    public async Task<CommandResult> DispatchAsync()
    {
        // New colours always start active. The delete command only clears this flag.
        var binColour = new BinColour
        {
            Name = _createBinColourRequest.Name,
            UIBackground = _createBinColourRequest.UIBackground,
            UIForeground = _createBinColourRequest.UIForeground,
            Active = true,
        };

        // The synchronous Validate is used here. A validation failure throws a ClientException
        // that carries the validation result, instead of returning a failed CommandResult.
        var validationResult = _createValidator.Validate(binColour);
        if(!validationResult.IsValid)
        {
            throw ClientException.CreateWithValidationResult(validationResult);
        }

        _dbContext.BinColours.Add(binColour);

        var result = await _dbContext.SaveChangesAsync();

        return result > 0 ? CommandResult.Ok() : CommandResult.Fail(new RequestError("Bin Colour was not created.", HttpStatusCode.NotModified));
    }
}
