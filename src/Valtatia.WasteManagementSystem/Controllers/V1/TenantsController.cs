/*
 * Maps tenant routes onto queries and commands. Any signed-in user may list tenants or read one by
 * integer id. Creating, patching with a JSON patch document and deleting need
 * CanAdministerTenants.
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

public class TenantsController(ICommandDispatcher commandDispatcher, IQueryDispatcher queryDispatcher)
    : V1ControllerBase(commandDispatcher, queryDispatcher)
{
    [HttpGet("tenants")]
    public Task<IActionResult> GetAll() => Query<GetTenantsQuery, GetTenantsResponse>();

    [HttpGet("tenants/{id:int}")]
    public Task<IActionResult> Get(int id) => Query<GetTenantQuery, GetTenantResponse>(q => q.SetParameters(id));

    [Authorize("CanAdministerTenants")]
    [HttpPost("tenants")]
    public Task<IActionResult> Create(CreateTenantRequest request) => Command<CreateTenantCommand>(c => c.SetParameters(request));

    /// <summary>
    /// The command receives the route id and the raw patch document and applies the operations
    /// itself.
    /// </summary>
    [Authorize("CanAdministerTenants")]
    [HttpPatch("tenants/{id:int}")]
    public Task<IActionResult> Update(int id, JsonPatchDocument patch) => Command<UpdateTenantCommand>(c => c.SetParameters(id, patch));

    [Authorize("CanAdministerTenants")]
    [HttpDelete("tenants/{id:int}")]
    public Task<IActionResult> Delete(int id) => Command<DeleteTenantCommand>(c => c.SetParameters(id));
}
