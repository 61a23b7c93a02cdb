/*
 * Maps forklift routes onto queries and commands. Any signed-in user may list forklifts or read
 * one. Creating, patching and deleting need CanAdministerForklifts. Each command's outcome becomes
 * 200 or the first error's status with all messages.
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

public class ForkliftsController(ICommandDispatcher commandDispatcher, IQueryDispatcher queryDispatcher)
    : V1ControllerBase(commandDispatcher, queryDispatcher)
{
    [HttpGet("forklifts")]
    public Task<IActionResult> GetAll(string? tenantId) => Query<GetForkliftsQuery, GetForkliftsResponse>(q => q.SetParameters(tenantId));

    [HttpGet("forklifts/{id:int}")]
    public Task<IActionResult> Get(int id) => Query<GetForkliftQuery, GetForkliftResponse>(q => q.SetParameters(id));

    [Authorize("CanAdministerForklifts")]
    [HttpPost("forklifts")]
    public Task<IActionResult> Create(CreateForkliftRequest request) => Command<CreateForkliftCommand>(c => c.SetParameters(request));

    [Authorize("CanAdministerForklifts")]
    [HttpPatch("forklifts/{id:int}")]
    public Task<IActionResult> Update(int id, JsonPatchDocument patch) => Command<UpdateForkliftCommand>(c => c.SetParameters(id, patch));

    [Authorize("CanAdministerForklifts")]
    [HttpDelete("forklifts/{id:int}")]
    public Task<IActionResult> Delete(int id) => Command<DeleteForkliftCommand>(c => c.SetParameters(id));
}
