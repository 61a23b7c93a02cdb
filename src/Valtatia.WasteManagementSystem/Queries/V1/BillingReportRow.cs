/*
 * Holds one line of a billing report, with nullable client, lease, waste type, count and weight,
 * one load by default and charges starting at zero.
 */
using System;

namespace Valtatia.WasteManagementSystem.Queries.V1;

public class BillingReportRow
{
    public DateTimeOffset FinalisedDateTime { get; set; }
    public string? ClientCode { get; set; }
    public string? LeaseCode { get; set; }
    public string? WasteType { get; set; }
    public int? ItemCount { get; set; }
    public float? RecordedWeight { get; set; }
    public int NumberOfLoads { get; set; } = 1; // default allocation to 1
    public decimal StandardCharge { get; set; } = 0.0M;
    public decimal DisposalCharge { get; set; } = 0.0M;
}
