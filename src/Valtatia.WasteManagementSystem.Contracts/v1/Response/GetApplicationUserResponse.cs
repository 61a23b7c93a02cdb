namespace Valtatia.WasteManagementSystem.Contracts.v1.Response;

/// <summary>
/// One user with their permissions; the password hash is never sent.
/// </summary>
public class GetApplicationUserResponse
{
    public int Id { get; set; }

    public string Username { get; set; }

    public bool Active { get; set; }

    /// <summary>
    /// Starts empty, so a user with no permissions serialises as an empty list.
    /// </summary>
    public List<GetPermissionResponse> Permissions { get; set; } = new();
}

public class GetApplicationUsersResponse
{
    public GetApplicationUserResponse[] ApplicationUsers { get; set; }
}
