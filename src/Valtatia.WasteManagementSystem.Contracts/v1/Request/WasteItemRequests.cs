/*
 * Request body for recording several waste items at once. Each item has an arrival time plus
 * optional tenant, bin, type, weight, load count, charge and processing details.
 */
namespace Valtatia.WasteManagementSystem.Contracts.v1.Request;

public class CreateWasteItemsRequest
{
    /// <summary>
    /// Starts as an empty array, so a body without items yields no items rather than null.
    /// </summary>
    public CreateWasteItemRequest[] WasteItems { get; set; } = [];
}

public class CreateWasteItemRequest
{
    public DateTimeOffset ArrivalTime { get; set; }
    public int? TenantId { get; set; }
    public int? WasteBinId { get; set; }
    public string? Comment { get; set; }
    public int? WasteTypeId { get; set; }
    public decimal? RecordedWeight { get; set; }
    public int? NumberOfLoads { get; set; }
    public decimal? DisposalCharge { get; set; }
    public int? ProcessedById { get; set; }
    public DateTimeOffset? ProcessedTime { get; set; }
}
