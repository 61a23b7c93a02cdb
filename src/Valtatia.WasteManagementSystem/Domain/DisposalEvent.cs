/*
 * Persisted disposal event: its start and finalise times and users, the owning tenant, its waste
 * items and an active flag. The outstanding query treats an active, started and unfinalised event
 * as outstanding.
 */
using Valtatia.Api.Common.Database;

namespace Valtatia.WasteManagementSystem.Domain;

public class DisposalEvent : DomainEntity, ISoftDeletable
{
    public DateTimeOffset? StartedDateTime { get; set; }
    public DateTimeOffset? FinalisedDateTime { get; set; }
    public List<WasteItem> WasteItems { get; set; } = [];
    public Tenant Tenant { get; set; }
    public int TenantId { get; set; }
    public ApplicationUser? StartedBy { get; set; }
    public ApplicationUser? FinalisedBy { get; set; }
    public int? StartedById { get; set; }
    public int? FinalisedById { get; set; }
    public bool Active { get; set; }
}
