/*
 * Shapes the reply that lists disposal events, expanding the ids sent in requests into nested
 * objects: users, tenant, waste items, their bins and types, and each bin's colour. Every nested
 * entity except users carries its own Active flag. Most fields are nullable, so any of them may be
 * absent in a reply.
 */
namespace Valtatia.WasteManagementSystem.Contracts.v1.Response;

public class GetDisposalEventsResponse
{
    /// <summary>
    /// Nullable, so a reply may carry null rather than an empty array.
    /// </summary>
    public DisposalEventResponse[]? DisposalEvents { get; set; }

    public class DisposalEventResponse
    {
        public int Id { get; set; }

        /// <summary>
        /// Nullable here, although both request types require a start time.
        /// </summary>
        public DateTimeOffset? StartDateTime { get; set; }
        
        public DateTimeOffset? FinalisedDateTime { get; set; }

        public WasteItemResponse[]? WasteItems { get; set; }

        public UserResponse? StartedBy { get; set; }

        public UserResponse? FinalisedBy { get; set; }

        public TenantResponse? Tenant { get; set; }

        public bool Active { get; set; }
    }

    public class UserResponse
    {
        /// <summary>
        /// Nullable, so a user reference may carry a username without an id.
        /// </summary>
        public int? Id { get; set; }

        public string? Username { get; set; }
    }

    public class WasteItemResponse
    {
        public int Id { get; set; }
        public WasteBinResponse? WasteBin { get; set; }
        public WasteItemTypeResponse? WasteType { get; set; }
        public decimal? RecordedWeight { get; set; }
        public int? ItemCount { get; set; }
        public decimal? AppliedSurcharge { get; set; }
        public decimal? DisposalCharge { get; set; }
        public string? Comment { get; set; }
        public bool Active { get; set; }
    }

    public class WasteBinResponse
    {
        public int Id { get; set; }

        /// <summary>
        /// Kept alongside BinColour, so the colour id can be present while the nested object is
        /// null.
        /// </summary>
        public int? BinColourId { get; set; }

        public BinColourResponse? BinColour { get; set; }
        
        /// <summary>
        /// Bins expose only the tenant id, whereas events nest a full TenantResponse.
        /// </summary>
        public int? TenantId { get; set; }

        public string? Rfid { get; set; }

        public string? ShortCode { get; set; }

        public bool Active { get; set; }
    }

    public class WasteItemTypeResponse
    {
        public int Id { get; set; }

        public string? Name { get; set; }

        public bool? ByVolume { get; set; }

        public decimal? StandardCharge { get; set; }

        public decimal? StandardSurcharge { get; set; }

        public bool Active { get; set; }
    }

    public class BinColourResponse
    {
        public int Id { get; set; }

        public string? Name { get; set; }

        public string? UIBackground { get; set; }

        public string? UIForeground { get; set; }

        public bool Active { get; set; }
    }

    public class TenantResponse
    {
        public int Id { get; set; }

        public string? Name { get; set; }

        public string? ShortName { get; set; }

        public bool? Billable { get; set; }

        public bool Active { get; set; }
    }

}
