/*
 * Replacement body for a user. Active defaults to true and Permissions to an empty list when a
 * body leaves them out.
 */
namespace Valtatia.WasteManagementSystem.Contracts.v1.Request;

public class PutApplicationUserRequest
{
    public string Username { get; set; }

    public List<ApplicationUserPermissionRequest> Permissions { get; set; } = new();

    public bool Active { get; set; } = true;
}
