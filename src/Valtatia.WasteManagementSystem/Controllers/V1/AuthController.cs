/*
 * Exchanges a username and password for a token from IAuthService. This action allows anonymous
 * callers, so it works without a token. A null token is answered with a bare 401. Otherwise the
 * response carries the token and the username.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Valtatia.Api.Common.CQRS.Commands;
using Valtatia.WasteManagementSystem.Contracts.v1.Request;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;
using Valtatia.WasteManagementSystem.CQRS.Queries;
using Valtatia.WasteManagementSystem.Services;

namespace Valtatia.WasteManagementSystem.Controllers.V1;

public class AuthController(ICommandDispatcher commandDispatcher, IQueryDispatcher queryDispatcher, IAuthService authService)
    : V1ControllerBase(commandDispatcher, queryDispatcher)
{
    /// <summary>
    /// The seeded administrator's default password must be changed after logging in with it.
    /// </summary>
    [AllowAnonymous]
    [HttpPost("auth/login")]
    public async Task<IActionResult> Login(LoginRequest request)
    {
        var token = await authService.LoginAsync(request);
        if (token is null)
        {
            return Unauthorized();
        }

        // The submitted plain password is compared with the literal here; the check is only
        // meaningful because LoginAsync has already accepted it.
        return Ok(new LoginResponse { Username = request.Username, Token = token, MustChangePassword = request.Password == "password" });
    }
}
