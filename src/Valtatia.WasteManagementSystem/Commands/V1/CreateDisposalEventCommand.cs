/*
 * Builds a new disposal event with its waste items from a create request, validates it with the
 * keyed validator, and saves it through the database context. A caller must call SetParameters
 * before DispatchAsync, since both DispatchAsync and the item builder read the stored request.
 * Invalid data throws a ClientException carrying the validation results. A save that writes
 * nothing returns a failed Result with status NotModified.
 */
using Valtatia.Api.Common.Exceptions;
using Valtatia.WasteManagementSystem.Contracts.v1.Request;
using Valtatia.WasteManagementSystem.CQRS.Commands;
using Valtatia.WasteManagementSystem.Domain;
using FluentValidation;
using FluentResults;
using Valtatia.Api.Common.FluentResult;
using System.Net;
using Microsoft.Extensions.DependencyInjection;

namespace Valtatia.WasteManagementSystem.Commands.V1;

public class CreateDisposalEventCommand(WasteManagementSystemContext dbContext, [FromKeyedServices("CreateDisposalEventValidator")] IValidator<DisposalEvent> validator) : IDispatchableCommand
{
    private WasteManagementSystemContext _dbContext = dbContext;
    private IValidator<DisposalEvent> _validator = validator;
    private CreateDisposalEventRequest _createDisposalEventRequest;

    public void SetParameters(CreateDisposalEventRequest createDisposalEventRequest)
    {
        _createDisposalEventRequest = createDisposalEventRequest;
    }

    public async Task<Result> DispatchAsync()
    {
        var disposalEvent = new DisposalEvent
        {
            StartedDateTime = _createDisposalEventRequest.StartDateTime,
            StartedById = _createDisposalEventRequest.StartedById,
            TenantId = _createDisposalEventRequest.TenantId,
            WasteItems = BuildWasteItemsGraph(_createDisposalEventRequest.WasteItems),
            Active = true,
        };

        // Validation runs on the assembled entity, items included, before anything is added to the
        // context, so a rejected event leaves no tracked changes.
        var validationResults = await _validator.ValidateAsync(disposalEvent);

        if (!validationResults.IsValid)
        {
            throw ClientException.CreateWithValidationResult(validationResults);
        }
        
        // Adding the event also tracks the waste items reachable through its WasteItems list, so
        // one save inserts the whole graph.
        _dbContext.DisposalEvents.Add(disposalEvent);

        return await _dbContext.SaveChangesAsync() > 0
            ? Result.Ok()
            : Result.Fail(new RequestError("Disposal Event was not created.", HttpStatusCode.NotModified));
    }

    private List<WasteItem> BuildWasteItemsGraph(CreateDisposalEventRequest.WasteItemRequest[]? wasteItemRequests)
    {
        if (wasteItemRequests == null)
        {
            // A missing item array yields an empty list, so the event is still created, with no
            // items.
            return [];
        }
        
        // Every item takes the event's start time as its arrival time, and WasteTypeId stays null
        // when the request item has no WasteType.
        var wasteItems = wasteItemRequests.Select(x => new WasteItem
        {
            ArrivalTime = _createDisposalEventRequest.StartDateTime,
            Comment = x.Comment,
            DisposalCharge = x.DisposalCharge,
            ItemCount = x.ItemCount,
            RecordedWeight = x.RecordedWeight,
            WasteBinId = x.WasteBinId,
            WasteTypeId = x.WasteType?.Id,
        });

        return wasteItems.ToList();
    }

}
