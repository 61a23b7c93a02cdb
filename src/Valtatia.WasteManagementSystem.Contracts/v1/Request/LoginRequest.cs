/*
 * Login credentials. Both members are required, so object initializers must set them.
 */
namespace Valtatia.WasteManagementSystem.Contracts.v1.Request;

public class LoginRequest
{
    public required string Username { get; set; }

    public required string Password { get; set; }
}
