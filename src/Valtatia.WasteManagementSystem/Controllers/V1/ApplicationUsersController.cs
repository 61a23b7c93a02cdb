/*
 * Maps the user-administration routes onto commands and queries through the base controller's
 * helpers. Most actions need the CanAdministerUsers policy. Changing a password and listing
 * forklift operators need only a signed-in user. Every command is set up by the lambda before it
 * runs, and its result becomes 200 or the error status. Password reset also reads a value from the
 * command after it has run.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Valtatia.Api.Common.CQRS.Commands;
using Valtatia.WasteManagementSystem.Commands.V1;
using Valtatia.WasteManagementSystem.Contracts.v1.Request;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;
using Valtatia.WasteManagementSystem.CQRS.Queries;
using Valtatia.WasteManagementSystem.Queries.V1;

namespace Valtatia.WasteManagementSystem.Controllers.V1;

public class ApplicationUsersController(ICommandDispatcher commandDispatcher, IQueryDispatcher queryDispatcher)
    : V1ControllerBase(commandDispatcher, queryDispatcher)
{
    /// <summary>
    /// Without an Id the signed-in user changes their own password.
    /// </summary>
    [HttpPut("application-users/change-password")]
    public Task<IActionResult> ChangePassword(ChangeApplicationUserPasswordRequest request)
    {
        // When the body has no Id, the Id comes from the token's NameIdentifier claim, which must
        // hold the caller's integer user Id; int.Parse throws if the claim is absent or not a
        // number.
        request.Id ??= int.Parse(User.FindFirstValue(ClaimTypes.NameIdentifier)!);
        return Command<ChangeApplicationUserPasswordCommand>(c => c.SetParameters(request));
    }

    /// <summary>
    /// Policy names must match PermissionsEnum member names, because Program registers one policy
    /// per member name.
    /// </summary>
    [Authorize("CanAdministerUsers")]
    [HttpGet("application-users")]
    public Task<IActionResult> GetAll() => Query<GetApplicationUsersQuery, GetApplicationUsersResponse>();

    [Authorize("CanAdministerUsers")]
    [HttpGet("application-users/{id:int}")]
    public Task<IActionResult> Get(int id) => Query<GetApplicationUserQuery, GetApplicationUserResponse>(q => q.SetParameters(id));

    [Authorize("CanAdministerUsers")]
    [HttpPost("application-users")]
    public Task<IActionResult> Create(CreateApplicationUserRequest request) => Command<CreateApplicationUserCommand>(c => c.SetParameters(request));

    [Authorize("CanAdministerUsers")]
    [HttpPut("application-users/{id:int}")]
    public Task<IActionResult> Put(int id, PutApplicationUserRequest request) => Command<PutApplicationUserCommand>(c => c.SetParameters(id, request));

    [Authorize("CanAdministerUsers")]
    [HttpDelete("application-users/{id:int}")]
    public Task<IActionResult> Delete(int id) => Command<DeleteApplicationUserCommand>(c => c.SetParameters(id));

    /// <summary>
    /// Answers the new random password, which the administrator hands to the user.
    /// </summary>
    [Authorize("CanAdministerUsers")]
    [HttpPut("application-users/{id:int}/reset-password")]
    public async Task<IActionResult> ResetPassword(int id)
    {
        // The lambda runs synchronously inside the dispatcher before the command executes, so this
        // local holds the same scoped instance whose NewPassword is read afterwards.
        ResetApplicationUserPasswordCommand command = null;
        var result = await Command<ResetApplicationUserPasswordCommand>(c => (command = c).SetParameters(id));
        // Command returns OkResult only on success; any error result, with its status and
        // messages, is passed back unchanged.
        return result is OkResult ? Ok(new { Password = command.NewPassword }) : result;
    }

    [Authorize("CanAdministerUsers")]
    [HttpGet("permissions")]
    public Task<IActionResult> GetPermissions() => Query<GetPermissionsQuery, GetPermissionsResponse>();

    /// <summary>
    /// Has no policy of its own, so any signed-in user may list forklift operators.
    /// </summary>
    [HttpGet("forklift-operators")]
    public Task<IActionResult> GetForkliftOperators() => Query<GetForkliftOperatorsQuery, GetForkliftOperatorsResponse>();
}
