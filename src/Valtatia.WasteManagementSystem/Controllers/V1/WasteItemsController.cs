/*
 * Creates and processes waste items and lists outstanding and completed ones. Creating and
 * processing need CanEditWasteItems. Listing needs only a signed-in user. Processing is a JSON
 * patch against one item.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.JsonPatch.SystemTextJson;
using Microsoft.AspNetCore.Mvc;
using Valtatia.Api.Common.CQRS.Commands;
using Valtatia.WasteManagementSystem.Commands.V1;
using Valtatia.WasteManagementSystem.Contracts.v1.Request;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;
using Valtatia.WasteManagementSystem.CQRS.Queries;
using Valtatia.WasteManagementSystem.Queries.V1;

namespace Valtatia.WasteManagementSystem.Controllers.V1;

public class WasteItemsController(ICommandDispatcher commandDispatcher, IQueryDispatcher queryDispatcher)
    : V1ControllerBase(commandDispatcher, queryDispatcher)
{
    [Authorize("CanEditWasteItems")]
    [HttpPost("waste-items")]
    public Task<IActionResult> Create(CreateWasteItemsRequest request) => Command<CreateWasteItemsCommand>(c => c.SetParameters(request));

    [Authorize("CanEditWasteItems")]
    [HttpPatch("waste-items/{id:int}")]
    public Task<IActionResult> Process(int id, JsonPatchDocument patch) => Command<ProcessWasteItemCommand>(c => c.SetParameters(id, patch));

    [HttpGet("waste-items/outstanding")]
    public Task<IActionResult> GetOutstanding(string? tenantId) => Query<GetOutstandingWasteItemsQuery, GetWasteItemsResponse>(q => q.SetParameters(tenantId));

    /// <summary>
    /// Without both dates every processed item is listed.
    /// </summary>
    [HttpGet("waste-items/completed")]
    public Task<IActionResult> GetCompleted(DateTime? startDate, DateTime? endDate) => Query<GetCompletedWasteItemsQuery, GetWasteItemsResponse>(q =>
    {
        if (startDate.HasValue && endDate.HasValue)
        {
            q.SetParameters(startDate.Value, endDate.Value);
        }
    });
}
