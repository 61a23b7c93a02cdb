/*
 * Describes the body for creating a disposal event. It holds a required start time and tenant id,
 * an optional finalisation time and user ids, and a list of waste items. Each item points to a bin
 * by id but carries its waste type as a nested object with charge defaults.
 */
namespace Valtatia.WasteManagementSystem.Contracts.v1.Request;

public class CreateDisposalEventRequest
{
    public DateTimeOffset StartDateTime { get; set; }

    public DateTimeOffset? FinalisedDateTime { get; set; }

    /// <summary>
    /// Nullable with no default, so an event can be created with no items at all.
    /// </summary>
    public WasteItemRequest[]? WasteItems { get; set; }

    public int? StartedById { get; set; }

    public int? FinalisedById { get; set; }

    public int TenantId { get; set; }


    public class WasteItemRequest
    {
        public int? WasteBinId { get; set; }
        public WasteItemTypeRequest? WasteType { get; set; }
        public decimal? RecordedWeight { get; set; }
        public int? ItemCount { get; set; }
        public decimal? AppliedSurcharge { get; set; }
        public decimal? DisposalCharge { get; set; }
        public string? Comment { get; set; }

    }

    public class WasteBinRequest
    {
        public int Id { get; set; }
    }

    public class WasteItemTypeRequest
    {
        public int Id { get; set; }

        public bool? ByVolume { get; set; }

        public decimal? StandardCharge { get; set; }

        public decimal? StandardSurcharge { get; set; }
    }

}
