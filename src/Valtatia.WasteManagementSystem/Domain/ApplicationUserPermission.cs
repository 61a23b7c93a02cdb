using Microsoft.EntityFrameworkCore;

namespace Valtatia.WasteManagementSystem.Domain;

/// <summary>
/// Grants one permission to one user; keyed by ApplicationUserId and PermissionId together.
/// </summary>
[PrimaryKey(nameof(ApplicationUserId), nameof(PermissionId))]
public class ApplicationUserPermission
{
    public int ApplicationUserId { get; set; }

    public ApplicationUser ApplicationUser { get; set; }

    public int PermissionId { get; set; }

    public Permission Permission { get; set; }
}
