/*
 * Billing report made of an array of rows. Each row has a processing time, tenant name and codes,
 * waste type, weight, load count and charges.
 */
namespace Valtatia.WasteManagementSystem.Contracts.v1.Response;

public class GetBillingReportResponse
{
    public class BillingReportRow
    {
        public DateTimeOffset ProcessedTime { get; set; }
        public string TenantName { get; set; }
        public string ClientCode { get; set; }
        public string LeaseCode { get; set; }
        public string WasteType { get; set; }
        public decimal? RecordedWeight { get; set; }
        /// <summary>
        /// Defaults to one load when a row is built without setting this value.
        /// </summary>
        public int NumberOfLoads { get; set; } = 1;
        public decimal StandardCharge { get; set; }
        public decimal DisposalCharge { get; set; }
    }

    public BillingReportRow[] Rows { get; set; }
}
