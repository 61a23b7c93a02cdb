/*
 * Receives RFID readings from gateways and exposes the current tagged items and aging list.
 * Readings are only queued here and are processed later by a background service.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Valtatia.Api.Common.CQRS.Commands;
using Valtatia.WasteManagementSystem.Contracts.v1.Request;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;
using Valtatia.WasteManagementSystem.CQRS.Queries;
using Valtatia.WasteManagementSystem.Queries.V1;
using Valtatia.WasteManagementSystem.RfidProcessing;

namespace Valtatia.WasteManagementSystem.Controllers.V1;

public class RfidActivityController(ICommandDispatcher commandDispatcher, IQueryDispatcher queryDispatcher)
    : V1ControllerBase(commandDispatcher, queryDispatcher)
{
    /// <summary>
    /// Gateways are devices, not users. Their readings are queued for RfidReadingQueueService.
    /// </summary>
    [AllowAnonymous]
    [HttpPut("rfid-activity")]
    public IActionResult Put(RfidActivityRequest request)
    {
        // Arrivals are enqueued before departures; the 200 is sent at once, before any reading has
        // been processed.
        request.Arrivals.Concat(request.Departures).ToList().ForEach(RfidReadingQueueService.RfidReadingQueue.Enqueue);
        return Ok();
    }

    [HttpGet("rfid-activity/tagged-items")]
    public Task<IActionResult> GetTaggedItems() => Query<GetTaggedItemsQuery, GetTaggedItemsResponse>();

    [HttpGet("rfid-activity/aging-list")]
    public Task<IActionResult> GetAgingList() => Query<GetAgingListDebugQuery, GetAgingListDebugResponse>();
}
