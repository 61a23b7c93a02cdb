/*
 * Creates disposal events and lists the outstanding ones. Creation goes through the project's own
 * command dispatcher, aliased here because both dispatcher interfaces share a name. That
 * dispatcher returns a FluentResults Result, which FromResult maps to a response.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Valtatia.Api.Common.CQRS.Commands;
using Valtatia.WasteManagementSystem.Commands.V1;
using Valtatia.WasteManagementSystem.Contracts.v1.Request;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;
using Valtatia.WasteManagementSystem.CQRS.Queries;
using Valtatia.WasteManagementSystem.Queries.V1;
using ResultCommandDispatcher = Valtatia.WasteManagementSystem.CQRS.Commands.ICommandDispatcher;

namespace Valtatia.WasteManagementSystem.Controllers.V1;

public class DisposalEventsController(ICommandDispatcher commandDispatcher, IQueryDispatcher queryDispatcher, ResultCommandDispatcher resultCommandDispatcher)
    : V1ControllerBase(commandDispatcher, queryDispatcher)
{
    /// <summary>
    /// Needs CanOperateForklift; FromResult takes the status from a RequestError if one is first,
    /// and otherwise uses 400.
    /// </summary>
    [Authorize("CanOperateForklift")]
    [HttpPost("disposal-events")]
    public async Task<IActionResult> Create(CreateDisposalEventRequest request) =>
        FromResult(await resultCommandDispatcher.DispatchAsync<CreateDisposalEventCommand>(c => c.SetParameters(request)));

    [HttpGet("disposal-events/outstanding")]
    public Task<IActionResult> GetOutstanding(string? tenantId) => Query<GetOutstandingDisposalEventsQuery, GetDisposalEventsResponse>(q => q.SetParameters(tenantId));
}
