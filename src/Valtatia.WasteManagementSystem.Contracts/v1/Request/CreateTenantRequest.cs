/*
 * Request body for a new tenant. Billable is nullable, so a body may leave it unset.
 */
namespace Valtatia.WasteManagementSystem.Contracts.v1.Request;

public class CreateTenantRequest
{
    public string Name { get; set; }

    public string ShortName { get; set; }

    public string ClientCode { get; set; }

    public string LeaseCode { get; set; }

    public bool? Billable { get; set; }
}
