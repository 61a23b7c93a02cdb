/*
 * A permission as an id and a label, plus a wrapper that lists them as an array.
 */
namespace Valtatia.WasteManagementSystem.Contracts.v1.Response;

public class GetPermissionResponse
{
    public int Id { get; set; }

    public string Label { get; set; }
}

public class GetPermissionsResponse
{
    public GetPermissionResponse[] Permissions { get; set; }
}
