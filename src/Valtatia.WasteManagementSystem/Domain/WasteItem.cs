using Valtatia.Api.Common.Database;
using Microsoft.AspNetCore.Identity;
using System;

namespace Valtatia.WasteManagementSystem.Domain;

/// <summary>
/// A delivered waste item; every reference and measurement is optional, so validation decides which
/// are required.
/// </summary>
public class WasteItem : DomainEntity, ISoftDeletable
{
    public WasteBin? WasteBin { get; set; }

    public WasteType? WasteType { get; set; }

    public int? WasteBinId { get; set; }

    public int? WasteTypeId { get; set; }

    public decimal? RecordedWeight { get; set; }

    public int? NumberOfLoads { get; set; }

    public int? ItemCount { get; set; }

    public decimal? DisposalCharge { get; set; }

    public Tenant? Tenant { get; set; }

    public int? TenantId { get; set; }

    public string? Comment { get; set; }

    public DateTimeOffset? ArrivalTime { get; set; }

    public int? ProcessedById { get; set; }

    public ApplicationUser? ProcessedBy { get; set; }

    /// <summary>
    /// A null value marks the item as open; CreateWasteItemsCommand refuses new items for a bin
    /// with an open, active item.
    /// </summary>
    public DateTimeOffset? ProcessedTime { get; set; }

    public bool Active { get; set; }
}
