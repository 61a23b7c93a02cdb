/*
 * Request body that issues a list of waste bins, by id, to one tenant.
 */
namespace Valtatia.WasteManagementSystem.Contracts.v1.Request;

public class IssueWasteBinsRequest
{
    public required int TenantId { get; set; }

    public List<int> WasteBinIds { get; set; }
}
