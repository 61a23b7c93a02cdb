/*
 * A soft-deletable tenant that owns forklifts, waste bins and waste items; ClientCode, LeaseCode
 * and Billable may be unset.
 */
using Valtatia.Api.Common.Database;

namespace Valtatia.WasteManagementSystem.Domain;

public class Tenant : DomainEntity, ISoftDeletable
{
    public string Name { get; set; }

    public string ShortName { get; set; }

    public string? ClientCode { get; set; }

    public string? LeaseCode { get; set; }

    public bool? Billable { get; set; }

    public List<Forklift> Forklifts { get; set; } = [];

    public List<WasteBin> WasteBins { get; set; } = [];

    public List<WasteItem> WasteItems { get; set; } = [];

    public bool Active { get; set; }
}
