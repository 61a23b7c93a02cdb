/*
 * Creates a waste type. DispatchAsync builds an active WasteType from the stored request and
 * defaults ByVolume to true. It validates the entity with a keyed validator, throwing a
 * ClientException on failure, and then saves. SetParameters must run before DispatchAsync.
 */
using Valtatia.Api.Common.CQRS.Commands;
using Valtatia.Api.Common.Exceptions;
using Valtatia.Api.Common.ResultObject;
using Valtatia.WasteManagementSystem.Contracts.v1.Request;
using Valtatia.WasteManagementSystem.Domain;
using FluentValidation;
using Microsoft.Extensions.DependencyInjection;
using System.Net;

namespace Valtatia.WasteManagementSystem.Commands.V1;

public class CreateWasteTypeCommand : IDispatchableCommand
{
    private readonly WasteManagementSystemContext _dbContext;
    private readonly IValidator<WasteType> _wasteTypeCreateValidator;
    private CreateWasteTypeRequest _createRequest;

    /// <summary>
    /// The validator injected here is the one registered under the key "WasteTypeCreateValidator",
    /// not an unkeyed IValidator&lt;WasteType&gt;.
    /// </summary>
    public CreateWasteTypeCommand(WasteManagementSystemContext dbContext, [FromKeyedServices("WasteTypeCreateValidator")] IValidator<WasteType> validator)
    {
        _dbContext = dbContext;
        _wasteTypeCreateValidator = validator;
    }

    public void SetParameters(CreateWasteTypeRequest createWasteTypeRequest)
    {
        _createRequest = createWasteTypeRequest;
    }

    public async Task<CommandResult> DispatchAsync()
    {
        // For example, a request with ByVolume null stores true, and a request with false stores
        // false. StandardCharge is copied as given, so a null charge stays null.
        var wasteType = new WasteType
        {
            Name = _createRequest.Name,
            ByVolume = _createRequest.ByVolume ?? true,
            StandardCharge = _createRequest.StandardCharge,
            Active = true,
        };

        // Validation is awaited, and its errors are thrown as a ClientException.
        var validationResult = await _wasteTypeCreateValidator.ValidateAsync(wasteType);
        if(!validationResult.IsValid)
        {
            throw ClientException.CreateWithValidationResult(validationResult);
        }

        _dbContext.WasteTypes.Add(wasteType);

        var result = await _dbContext.SaveChangesAsync();

        return result > 0 ? CommandResult.Ok() : CommandResult.Fail(new RequestError("Waste Type was not created.", HttpStatusCode.NotModified));
    }
}
