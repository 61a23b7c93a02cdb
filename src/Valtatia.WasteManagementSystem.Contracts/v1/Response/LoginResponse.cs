/*
 * Login result: the username, a token, and whether the user must change their password.
 */
namespace Valtatia.WasteManagementSystem.Contracts.v1.Response;

public class LoginResponse
{
    public string Username { get; set; }

    public string Token { get; set; }

    public bool MustChangePassword { get; set; }
}
