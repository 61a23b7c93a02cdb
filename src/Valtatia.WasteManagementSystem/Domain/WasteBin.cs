using Valtatia.Api.Common.Database;

namespace Valtatia.WasteManagementSystem.Domain;

/// <summary>
/// An RFID-tagged bin; a tenant and issue date are set while it is issued to that tenant.
/// </summary>
public class WasteBin : DomainEntity, ISoftDeletable
{
    public string Rfid { get; set; }

    public string ShortCode { get; set; }

    public int? TenantId { get; set; }

    public Tenant? Tenant { get; set; }

    public int? BinColourId { get; set; }

    public BinColour? BinColour { get; set; }

    public DateTimeOffset? DateIssued { get; set; }

    public List<WasteItem> WasteItem { get; set; } = [];

    public bool Active { get; set; }
}
