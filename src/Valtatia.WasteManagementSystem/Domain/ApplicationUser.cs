using Valtatia.Api.Common.Database;

namespace Valtatia.WasteManagementSystem.Domain;

/// <summary>
/// A user who signs in; HashedPassword holds a PasswordHasher hash, never the plain password.
/// </summary>
public class ApplicationUser : DomainEntity, ISoftDeletable
{
    public string Username { get; set; }

    public string HashedPassword { get; set; }

    public bool Active { get; set; }

    public List<ApplicationUserPermission> ApplicationUserPermissions { get; set; } = [];

    public List<WasteItem> ProcessedByWasteItems { get; set; } = [];
}
