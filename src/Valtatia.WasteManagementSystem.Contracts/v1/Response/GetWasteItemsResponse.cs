/*
 * List of waste items. Each item has an optional nested tenant, bin, waste type and processing
 * user, plus weight, load count, charge, comment and times. All nested shapes are declared inside
 * this class, so TenantResponse and BinColourResponse here are distinct from the types of the same
 * name in other responses.
 */
namespace Valtatia.WasteManagementSystem.Contracts.v1.Response;

public class GetWasteItemsResponse
{
    public class WasteItemResponse
    {
        public int Id { get; set; }
        /// <summary>
        /// Every nested reference is nullable, so clients must handle items that have no tenant,
        /// bin, type or processing user.
        /// </summary>
        public TenantResponse? Tenant { get; set; }
        public WasteBinResponse? WasteBin { get; set; }
        public WasteItemTypeResponse? WasteType { get; set; }
        public decimal? RecordedWeight { get; set; }
        /// <summary>
        /// The billing row defaults to one load, but this count may be null.
        /// </summary>
        public int? NumberOfLoads { get; set; }
        public decimal? DisposalCharge { get; set; }
        public string? Comment { get; set; }
        public DateTimeOffset? ArrivalTime { get; set; }
        public DateTimeOffset? ProcessedTime { get; set; }
        public UserResponse? ProcessedBy { get; set; }

        public bool Active { get; set; }
    }

    /// <summary>
    /// Both members are nullable, so a user object may arrive without an id or a name.
    /// </summary>
    public class UserResponse
    {
        public int? Id { get; set; }
        public string? Username { get; set; }
    }

    public class WasteBinResponse
    {
        public int Id { get; set; }
        /// <summary>
        /// The bin gives its colour both as an id and as an optional object, but gives its tenant
        /// only as an id.
        /// </summary>
        public int? BinColourId { get; set; }
        public BinColourResponse? BinColour { get; set; }
        public int? TenantId { get; set; }
        public string Rfid { get; set; }
        public string ShortCode { get; set; }
        public bool Active { get; set; }
    }

    public class WasteItemTypeResponse
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool? ByVolume { get; set; }
        public decimal? StandardCharge { get; set; }
        public bool Active { get; set; }
    }

    public class BinColourResponse
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string UIBackground { get; set; }
        public string UIForeground { get; set; }
        public bool Active { get; set; }
    }

    public class TenantResponse
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public bool? Billable { get; set; }
        public bool Active { get; set; }
    }

    public WasteItemResponse[] WasteItems { get; set; }
}
