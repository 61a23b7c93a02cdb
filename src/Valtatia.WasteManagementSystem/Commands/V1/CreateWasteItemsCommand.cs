using Valtatia.Api.Common.CQRS.Commands;
using Valtatia.Api.Common.Exceptions;
using Valtatia.Api.Common.ResultObject;
using Valtatia.WasteManagementSystem.Contracts.v1.Request;
using Valtatia.WasteManagementSystem.Domain;
using FluentValidation;
using Microsoft.Extensions.DependencyInjection;
using System.Net;

namespace Valtatia.WasteManagementSystem.Commands.V1;

/// <summary>
/// Creates a batch of waste items, skipping any whose bin already has an open, active item.
/// </summary>
public class CreateWasteItemsCommand : IDispatchableCommand
{
    private readonly WasteManagementSystemContext _dbContext;
    private readonly IValidator<WasteItem> _createValidator;
    private CreateWasteItemsRequest _request;

    /// <summary>
    /// The keyed validator must be registered as "WasteItemCreateValidator", or resolution of this
    /// command fails.
    /// </summary>
    public CreateWasteItemsCommand(WasteManagementSystemContext dbContext, [FromKeyedServices("WasteItemCreateValidator")] IValidator<WasteItem> validator)
    {
        _dbContext = dbContext;
        _createValidator = validator;
    }

    public void SetParameters(CreateWasteItemsRequest request)
    {
        _request = request;            
    }

    public async Task<CommandResult> DispatchAsync()
    {
        var createdItems = 0;
        _request.WasteItems.Select(x => new WasteItem
        {
            ArrivalTime = x.ArrivalTime,
            TenantId = x.TenantId,
            Comment = x.Comment,
            WasteBinId = x.WasteBinId,
            WasteTypeId = x.WasteTypeId,
            RecordedWeight = x.RecordedWeight,
            NumberOfLoads = x.NumberOfLoads,
            DisposalCharge = x.DisposalCharge,
            ProcessedById = x.ProcessedById,
            ProcessedTime = x.ProcessedTime,
            Active = true,
        }).ToList().ForEach(w =>
        {
            // A single invalid item throws and aborts the whole batch; items added earlier in the
            // loop are never saved.
            var validationResult = _createValidator.Validate(w);
            if (!validationResult.IsValid)
            {
                throw ClientException.CreateWithValidationResult(validationResult);
            }

            // Don't create waste items where a row already exists with a bin id instance and it's not closed off,
            // saved or added earlier in this batch
            if (w.WasteBinId is null || (_dbContext.WasteItems.FirstOrDefault(i => i.WasteBinId == w.WasteBinId && i.ProcessedTime == null && i.Active == true) is null
                && !_dbContext.WasteItems.Local.Any(i => i.WasteBinId == w.WasteBinId && i.ProcessedTime == null && i.Active == true)))
            { 
                _dbContext.WasteItems.Add(w);

                // Counts only added items: for 3 items where 1 is skipped, success needs exactly 2
                // saved rows.
                createdItems++;
            }
        });      

        // An empty list or all-skipped batch saves 0 rows, matching createdItems 0, and so reports
        // success.
        var result = await _dbContext.SaveChangesAsync();

        return result == createdItems ? CommandResult.Ok() : CommandResult.Fail(new RequestError("Waste Items were not created.", HttpStatusCode.NotModified));
    }
}
