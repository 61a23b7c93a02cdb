/*
 * Builds a billing spreadsheet from fixed report rows against an in-memory store seeded with three
 * waste types, then reads the workbook back cell by cell. SetParameters takes the date range and
 * the rows before DispatchAsync returns the file bytes.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.EntityFrameworkCore;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;
using Valtatia.WasteManagementSystem.Domain;
using Valtatia.WasteManagementSystem.Queries.V1;
using Row = Valtatia.WasteManagementSystem.Contracts.v1.Response.GetBillingReportResponse.BillingReportRow;

namespace Valtatia.WasteManagementSystem.Tests;

public class BillingReportFileTests
{
    /// <summary>
    /// Every row falls on 2 March at half past the given hour in local time, so hour 1 appears as
    /// 0130 in column C.
    /// </summary>
    private static Row Load(int hour, string wasteType, int loads, decimal weight) => new()
    {
        ProcessedTime = new DateTimeOffset(new DateTime(2026, 3, 2, hour, 30, 0, DateTimeKind.Local)),
        TenantName = "Market",
        ClientCode = "C1",
        LeaseCode = "L1",
        WasteType = wasteType,
        NumberOfLoads = loads,
        RecordedWeight = weight,
        StandardCharge = 2,
        DisposalCharge = 5,
    };

    [Fact]
    public async Task Spreadsheet_MergesLoadsOfOneMinute_AndTotalsPerTypeWithPalletAndPolystyreneApart()
    {
        var db = new WasteManagementSystemContext(new DbContextOptionsBuilder<WasteManagementSystemContext>().UseInMemoryDatabase(Guid.NewGuid().ToString()).Options);
        // The standard charges of 2, 7 and 11 set here are what the per-type totals below
        // multiply.
        db.WasteTypes.AddRange(
            new WasteType { Name = "General", StandardCharge = 2, ByVolume = false, Active = true },
            new WasteType { Name = "Pallet", StandardCharge = 7, ByVolume = true, Active = true },
            new WasteType { Name = "Polystyrene", StandardCharge = 11, ByVolume = true, Active = true });
        db.SaveChanges();
        var query = new GetBillingReportQueryFile(db);
        query.SetParameters(new DateTime(2026, 3, 1), new DateTime(2026, 3, 31),
            [Load(1, "General", 1, 10), Load(13, "General", 1, 10), Load(1, "General", 1, 10), Load(2, "Pallet", 1, 3), Load(3, "Polystyrene", 2, 4)]);

        using var document = SpreadsheetDocument.Open(new MemoryStream(await query.DispatchAsync()), false);
        // Keys each cell first by the digits of its reference (the row) and then by its letters
        // (the column), so rows[17]["C"] is cell C17.
        var rows = document.WorkbookPart!.WorksheetParts.Single().Worksheet.Descendants<Cell>()
            .GroupBy(c => uint.Parse(new string(c.CellReference!.Value!.Where(char.IsDigit).ToArray())))
            .ToDictionary(g => g.Key, g => g.ToDictionary(c => new string(c.CellReference!.Value!.Where(char.IsLetter).ToArray()), c => c.CellValue?.Text));
        // Single throws if no row has the label in column A, or if more than one does.
        string?[] Row(string label, params string[] columns) => columns.Select(c => rows.Values.Single(r => r.GetValueOrDefault("A") == label).GetValueOrDefault(c)).ToArray();

        // 01:30 and 13:30 stay apart; the two 01:30 General loads become one row.
        Assert.Equal(["0130", "2", "20", "2", "10"], [rows[17]["C"], rows[17]["N"], rows[17]["O"], rows[17]["R"], rows[17]["V"]]);
        Assert.Equal(["1330", "1"], [rows[19]["C"], rows[19]["N"]]);
        Assert.Equal("Pallet", rows[21]["J"]);

        Assert.Equal(["3", "30", "6"], Row("General", "N", "O", "T"));
        Assert.Equal(["3", "30", "6"], Row("Grand Total(KG)", "N", "O", "T"));
        // T is 7 for one load and 22 for two loads at 11, so the totals use the seeded waste type
        // charge and not the charge of 2 on each row.
        Assert.Equal(["1", "3", "7"], Row("Grand Total(Pallets)", "N", "O", "T"));
        Assert.Equal(["2", "4", "22"], Row("Grand Total(Polystyrene Surcharge)", "N", "O", "T"));
        // The expected date is formatted from the clock at the time the test runs.
        Assert.Equal(DateTime.Now.ToString("dddd, d MMMM yyyy"), rows.Values.Last()["B"]);
    }
}
