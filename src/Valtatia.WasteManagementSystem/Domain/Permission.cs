using Valtatia.Api.Common.Database;

namespace Valtatia.WasteManagementSystem.Domain;

/// <summary>
/// One row per PermissionsEnum member: Id is its value and Label its name.
/// </summary>
public class Permission : DomainEntity
{
    public string Label { get; set; }

    public List<ApplicationUserPermission> ApplicationUserPermissions { get; set; } = [];
}
