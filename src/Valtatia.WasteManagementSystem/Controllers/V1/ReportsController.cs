/*
 * Serves billing and issued-bin reports. The class-level CanRunReports policy applies to every
 * action here, on top of the base sign-in requirement. The billing report comes as JSON or as an
 * xlsx file.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Valtatia.Api.Common.CQRS.Commands;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;
using Valtatia.WasteManagementSystem.CQRS.Queries;
using Valtatia.WasteManagementSystem.Queries.V1;

namespace Valtatia.WasteManagementSystem.Controllers.V1;

[Authorize("CanRunReports")]
public class ReportsController(ICommandDispatcher commandDispatcher, IQueryDispatcher queryDispatcher)
    : V1ControllerBase(commandDispatcher, queryDispatcher)
{
    [HttpGet("reports/billing")]
    public Task<IActionResult> GetBilling(DateTime startDate, DateTime endDate) =>
        Query<GetBillingReportQuery, GetBillingReportResponse>(q => q.SetParameters(startDate, endDate));

    /// <summary>
    /// The spreadsheet is built from the rows of the billing query for the same dates.
    /// </summary>
    [HttpGet("reports/billing/file")]
    public async Task<IActionResult> GetBillingFile(DateTime startDate, DateTime endDate)
    {
        // Unlike the other actions, this one calls the query dispatcher directly so it can reuse
        // the report rows rather than answer with them.
        var report = await QueryDispatcher.DispatchAsync<GetBillingReportQuery, GetBillingReportResponse>(q => q.SetParameters(startDate, endDate));
        // The file query gets the same date range and the rows copied into a list, and returns the
        // spreadsheet bytes.
        var file = await QueryDispatcher.DispatchAsync<GetBillingReportQueryFile, byte[]>(q => q.SetParameters(startDate, endDate, report.Rows.ToList()));
        return File(file, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "BillingReport.xlsx");
    }

    [HttpGet("reports/issued-waste-bins")]
    public Task<IActionResult> GetIssuedWasteBins() => Query<GetIssuedWasteBinsReportQuery, GetIssuedWasteBinsReportResponse>();
}
