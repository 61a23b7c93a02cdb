/*
 * Full tenant record with billing codes. Billable and Active are both nullable here, while most
 * other responses use a non-null Active.
 */
namespace Valtatia.WasteManagementSystem.Contracts.v1.Response;

public class GetTenantResponse
{
    public int Id { get; set; }

    public string Name { get; set; }

    public string ShortName { get; set; }

    public string ClientCode { get; set; }

    public string LeaseCode { get; set; }

    public bool? Billable { get; set; }

    public bool? Active { get; set; }
}

public class GetTenantsResponse
{
    public GetTenantResponse[] Tenants { get; set; }
}
