/*
 * Maps waste-type routes onto queries and commands. Any signed-in user may list types or read one
 * by integer id. Create, patch and delete need CanAdministerWasteTypes. Program registers separate
 * keyed create and update validators for waste types.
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

public class WasteTypesController(ICommandDispatcher commandDispatcher, IQueryDispatcher queryDispatcher)
    : V1ControllerBase(commandDispatcher, queryDispatcher)
{
    [HttpGet("waste-types")]
    public Task<IActionResult> GetAll() => Query<GetWasteTypesQuery, GetWasteTypesResponse>();

    [HttpGet("waste-types/{id:int}")]
    public Task<IActionResult> Get(int id) => Query<GetWasteTypeQuery, GetWasteTypeResponse>(q => q.SetParameters(id));

    [Authorize("CanAdministerWasteTypes")]
    [HttpPost("waste-types")]
    public Task<IActionResult> Create(CreateWasteTypeRequest request) => Command<CreateWasteTypeCommand>(c => c.SetParameters(request));

    [Authorize("CanAdministerWasteTypes")]
    [HttpPatch("waste-types/{id:int}")]
    public Task<IActionResult> Update(int id, JsonPatchDocument patch) => Command<UpdateWasteTypeCommand>(c => c.SetParameters(id, patch));

    [Authorize("CanAdministerWasteTypes")]
    [HttpDelete("waste-types/{id:int}")]
    public Task<IActionResult> Delete(int id) => Command<DeleteWasteTypeCommand>(c => c.SetParameters(id));
}
