/*
 * Gives every v1 controller shared helpers that run a command or query and turn its outcome into a
 * response. Command and FromResult handle the two kinds of command result. Query turns a null
 * response into 404. Errors builds the failure response for both command paths.
 */
using System.Net;
using FluentResults;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Valtatia.Api.Common.CQRS.Commands;
using Valtatia.Api.Common.ResultObject;
using Valtatia.WasteManagementSystem.CQRS.Queries;

namespace Valtatia.WasteManagementSystem.Controllers.V1;

/// <summary>
/// Routes under /api/v1 need a signed-in user unless an action allows anonymous callers. Commands
/// answer 200 with no body, or the status of their first error with the errors' messages.
/// </summary>
[ApiController]
[Authorize]
[Route("api/v1")]
public abstract class V1ControllerBase(ICommandDispatcher commandDispatcher, IQueryDispatcher queryDispatcher) : ControllerBase
{
    protected ICommandDispatcher CommandDispatcher { get; } = commandDispatcher;

    protected IQueryDispatcher QueryDispatcher { get; } = queryDispatcher;

    protected async Task<IActionResult> Command<TCommand>(Action<TCommand> parameters) where TCommand : class, IDispatchableCommand
    {
        var result = await CommandDispatcher.DispatchAsync(parameters);
        // Only the first error chooses the status: errors of 404 and then 400 give a 404 whose
        // body holds both messages as a string array.
        return result.IsSuccess ? Ok() : Errors(result.Errors[0].StatusCode, result.Errors.Select(e => e.Message));
    }

    protected IActionResult FromResult(Result result)
    {
        // The qualified name picks the FluentResults RequestError rather than the ResultObject
        // class of the same name; a first error of any other type, or none, gives 400.
        var status = result.Errors.FirstOrDefault() is Api.Common.FluentResult.RequestError error ? error.StatusCode : HttpStatusCode.BadRequest;
        return result.IsSuccess ? Ok() : Errors(status, result.Errors.Select(e => e.Message));
    }

    protected async Task<IActionResult> Query<TQuery, T>(Action<TQuery>? parameters = null) where TQuery : class, IDispatchableQuery<T> where T : class
    {
        var response = await QueryDispatcher.DispatchAsync<TQuery, T>(parameters);
        // T is a reference type, so a query can return null to mean the item was not found.
        return response is null ? NotFound() : Ok(response);
    }

    private IActionResult Errors(HttpStatusCode status, IEnumerable<string> messages)
    {
        // A 304 is sent without a body, since HTTP does not allow one; every other status carries
        // the messages as a JSON array.
        return status == HttpStatusCode.NotModified ? StatusCode((int)status) : StatusCode((int)status, messages.ToArray());
    }
}
