/*
 * Report of issued waste bins, with one row per bin giving its colour, issue date, tenant, RFID
 * tag and short code. Colour and tenant appear both as ids and as optional nested objects. Those
 * objects use types declared inside this class rather than types shared with other responses.
 */
namespace Valtatia.WasteManagementSystem.Contracts.v1.Response;

public class GetIssuedWasteBinsReportResponse
{
    public class IssuedWasteBinsReportRow
    {
        public int Id { get; set; }
        public int? BinColourId { get; set; }
        /// <summary>
        /// The id and the nested object are not tied to each other here, so both need checking.
        /// </summary>
        public BinColourResponse? BinColour { get; set; }
        /// <summary>
        /// Nullable, so a row may have no issue date.
        /// </summary>
        public DateTimeOffset? DateIssued { get; set; }
        public int? TenantId { get; set; }
        public TenantResponse? Tenant { get; set; }
        public string Rfid { get; set; }
        public string ShortCode { get; set; }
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

    public IssuedWasteBinsReportRow[] Rows { get; set; }
}
