using Valtatia.Api.Common.Database;

namespace Valtatia.WasteManagementSystem.Domain;

/// <summary>
/// An RFID-tagged forklift, always belonging to a tenant.
/// </summary>
public class Forklift : DomainEntity, ISoftDeletable
{
    public string Rfid { get; set; }

    public string Registration { get; set; }

    public int TenantId { get; set; }

    public Tenant Tenant { get; set; }

    public bool Active { get; set; }
}
