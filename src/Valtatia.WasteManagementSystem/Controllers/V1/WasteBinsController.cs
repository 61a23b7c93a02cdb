/*
 * Maps waste-bin routes onto queries and commands. Any signed-in user may list bins, optionally
 * for one tenant, or read one by integer id. Create, patch, delete and issue need
 * CanAdministerWasteBins. Issuing bins to a tenant is a separate PUT carrying its own request
 * body.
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

public class WasteBinsController(ICommandDispatcher commandDispatcher, IQueryDispatcher queryDispatcher)
    : V1ControllerBase(commandDispatcher, queryDispatcher)
{
    [HttpGet("waste-bins")]
    public Task<IActionResult> GetAll(string? tenantId) => Query<GetWasteBinsQuery, GetWasteBinsResponse>(q => q.SetParameters(tenantId));

    [HttpGet("waste-bins/{id:int}")]
    public Task<IActionResult> Get(int id) => Query<GetWasteBinQuery, GetWasteBinResponse>(q => q.SetParameters(id));

    [Authorize("CanAdministerWasteBins")]
    [HttpPost("waste-bins")]
    public Task<IActionResult> Create(CreateWasteBinRequest request) => Command<CreateWasteBinCommand>(c => c.SetParameters(request));

    [Authorize("CanAdministerWasteBins")]
    [HttpPatch("waste-bins/{id:int}")]
    public Task<IActionResult> Update(int id, JsonPatchDocument patch) => Command<UpdateWasteBinCommand>(c => c.SetParameters(id, patch));

    [Authorize("CanAdministerWasteBins")]
    [HttpDelete("waste-bins/{id:int}")]
    public Task<IActionResult> Delete(int id) => Command<DeleteWasteBinCommand>(c => c.SetParameters(id));

    [Authorize("CanAdministerWasteBins")]
    [HttpPut("waste-bins/issue")]
    public Task<IActionResult> Issue(IssueWasteBinsRequest request) => Command<IssueWasteBinsCommand>(c => c.SetParameters(request));
}
