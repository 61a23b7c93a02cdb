/*
 * Describes the body for updating an existing disposal event, identified by Id, including its
 * Active flag and its waste items. Each item has its own Id and refers to its waste type only by
 * id.
 */
namespace Valtatia.WasteManagementSystem.Contracts.v1.Request;

public class UpdateDisposalEventRequest
{
    public int Id { get; set; }

    public DateTimeOffset StartDateTime { get; set; }
    
    public DateTimeOffset? FinalisedDateTime { get; set; }

    /// <summary>
    /// Starts as an empty array, not null, unlike the create request.
    /// </summary>
    public WasteItemRequest[] WasteItems { get; set; } = [];

    public int? StartedById { get; set; }

    public int? FinalisedById { get; set; }
    
    public int TenantId { get; set; }

    public bool Active { get; set; }

    public class WasteItemRequest
    {
        public int Id { get; set; }
        public int? WasteBinId { get; set; }
        public int? WasteTypeId { get; set; }
        public decimal? RecordedWeight { get; set; }
        public int? ItemCount { get; set; }
        public decimal? AppliedSurcharge { get; set; }
        public decimal? DisposalCharge { get; set; }
        public string? Comment { get; set; }
    }
}
