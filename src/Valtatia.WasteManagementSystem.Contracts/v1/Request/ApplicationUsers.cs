/*
 * Request bodies for creating a user with a password and permissions, and for changing a password
 * by giving the old and new values.
 */
namespace Valtatia.WasteManagementSystem.Contracts.v1.Request;

public class ApplicationUserPermissionRequest
{
    public int ApplicationUserId { get; set; }

    public int PermissionId { get; set; }
}

public class CreateApplicationUserRequest
{
    public string Username { get; set; }

    public string Password { get; set; }

    /// <summary>
    /// Starts as an empty list, so a body that leaves out permissions gives an empty list rather
    /// than null.
    /// </summary>
    public List<ApplicationUserPermissionRequest> Permissions { get; set; } = new();
}

public class ChangeApplicationUserPasswordRequest
{
    public int? Id { get; set; }

    public string OldPassword { get; set; }

    public string NewPassword { get; set; }
}
