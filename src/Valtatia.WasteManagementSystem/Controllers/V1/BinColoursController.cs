/*
 * Maps bin-colour routes onto queries and commands. Listing and reading need only a signed-in
 * user. Create, patch and delete need CanAdministerBinColours. Patches arrive as a
 * System.Text.Json JsonPatchDocument and are applied by the command.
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

public class BinColoursController(ICommandDispatcher commandDispatcher, IQueryDispatcher queryDispatcher)
    : V1ControllerBase(commandDispatcher, queryDispatcher)
{
    [HttpGet("bin-colours")]
    public Task<IActionResult> GetAll() => Query<GetBinColoursQuery, GetBinColoursResponse>();

    /// <summary>
    /// The int constraint means a non-numeric id matches no route and gets a 404 from routing.
    /// </summary>
    [HttpGet("bin-colours/{id:int}")]
    public Task<IActionResult> Get(int id) => Query<GetBinColourQuery, GetBinColourResponse>(q => q.SetParameters(id));

    [Authorize("CanAdministerBinColours")]
    [HttpPost("bin-colours")]
    public Task<IActionResult> Create(CreateBinColourRequest request) => Command<CreateBinColourCommand>(c => c.SetParameters(request));

    /// <summary>
    /// The untyped patch document and the id both go to the command, which reports operations it
    /// cannot apply as errors.
    /// </summary>
    [Authorize("CanAdministerBinColours")]
    [HttpPatch("bin-colours/{id:int}")]
    public Task<IActionResult> Update(int id, JsonPatchDocument patch) => Command<UpdateBinColourCommand>(c => c.SetParameters(id, patch));

    [Authorize("CanAdministerBinColours")]
    [HttpDelete("bin-colours/{id:int}")]
    public Task<IActionResult> Delete(int id) => Command<DeleteBinColourCommand>(c => c.SetParameters(id));
}
