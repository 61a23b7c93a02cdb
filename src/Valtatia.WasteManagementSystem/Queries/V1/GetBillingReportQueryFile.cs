/*
 * Builds a one-sheet Excel workbook from billing rows and returns it as bytes. SetParameters
 * stores a date range and the rows, and it must run before DispatchAsync. DispatchAsync merges
 * matching rows and writes a header block, one line per merged row, per-waste-type totals priced
 * from the database, three grand totals and a footer. Every value goes through SetMergedCells,
 * which puts a string in the leftmost cell via InsertCellInWorksheet and records a merge through
 * MergeCellRange. The workbook is written to a temporary file, read back into memory, and the file
 * is then deleted.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Valtatia.WasteManagementSystem.CQRS.Queries;
using Valtatia.WasteManagementSystem.Contracts.v1.Response;
using Microsoft.EntityFrameworkCore;
using Spreadsheet = DocumentFormat.OpenXml.Spreadsheet;

namespace Valtatia.WasteManagementSystem.Queries.V1;

/// <summary>
/// SetParameters overwrites the fields, so an instance holds one report's inputs at a time. The
/// database context is used only for the waste-type rate lookups.
/// </summary>
public class GetBillingReportQueryFile(WasteManagementSystemContext dbContext) : IDispatchableQuery<byte[]>
{
    private DateTimeOffset _startDate;
    private DateTimeOffset _endDate;
    /// <summary>
    /// Unfiltered input rows. DispatchAsync merges them but does not filter them by date; the date
    /// range is used only for the Duration cell.
    /// </summary>
    private List<GetBillingReportResponse.BillingReportRow> _results;
    private WasteManagementSystemContext _dbContext = dbContext;

    public void SetParameters(
        DateTime startDate,
        DateTime endDate,
        List<GetBillingReportResponse.BillingReportRow> results)
    {
        // The time of day is dropped, so the range starts at midnight of the chosen start day.
        _startDate = startDate.Date;
        // The end is stored as midnight after the chosen day, so the range is exclusive. For
        // example, 1 Mar to 31 Mar gives an end of 1 Apr 00:00, and the Duration cell subtracts
        // the day again for display.
        _endDate = endDate.Date.AddDays(1);
        _results = results;
    }

    public async Task<byte[]> DispatchAsync()
    {
        // Create a temporary file
        var tempFilePath = Path.GetTempFileName();
        // Maps each merge key to the first row seen with that key.
        Dictionary<string, GetBillingReportResponse.BillingReportRow> resultProcessed = [];
        // Deduplication
        foreach (var r in _results)
        {
            // Rows are merged only when the processed date, the 24-hour hour-minute text, lease, client
            // and waste type all match. The key is built from the raw ProcessedTime, while the
            // sheet's Date and Time cells show the local time.
            var key = string.Join("|",
                r.ProcessedTime.ToString("dd/MM/yyy"),
                r.ProcessedTime.ToString("HHmm"),
                r.LeaseCode,
                r.ClientCode,
                r.WasteType
            );

            // A new key stores the row object itself, so later matches add into it, and that
            // object in the caller's list changes too. For example, two General rows at 09:15 with
            // 1 load/200 kg and 2 loads/300 kg become one row with 3 loads and 500 kg.
            // StandardCharge is not summed and keeps the first row's value.
            if (!resultProcessed.Keys.Contains(key))
            {
                resultProcessed.Add(key, r);
            }
            else
            {
                resultProcessed[key].NumberOfLoads += r.NumberOfLoads;
                // This is a nullable add, so if either weight is null the merged weight becomes
                // null, and the sheet then shows 0 for it.
                resultProcessed[key].RecordedWeight += r.RecordedWeight;
                resultProcessed[key].DisposalCharge += r.DisposalCharge;
            }
        }

        // Disposing the document at the end of this block saves the package to the temp file,
        // which is why the file is read only after the block.
        using (var spreadsheetDocument = SpreadsheetDocument.Create(
            tempFilePath, SpreadsheetDocumentType.Workbook))
        {
            // Initialize workbook and worksheet
            var workbookPart = spreadsheetDocument.AddWorkbookPart();
            workbookPart.Workbook = new Workbook();

            var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
            worksheetPart.Worksheet = new Spreadsheet.Worksheet(new SheetData());

            var sheets = workbookPart.Workbook.AppendChild(new Sheets());
            // The sheet entry points at the worksheet part through its relationship id, which ties
            // the tab name to the SheetData built above.
            var sheet = new Spreadsheet.Sheet()
            {
                Id = workbookPart.GetIdOfPart(worksheetPart),
                SheetId = 1,
                Name = "Market Tonnage Use This"
            };
            sheets.Append(sheet);
            // The header block is fixed: the title is on row 5, tenant and market on row 8,
            // duration on row 10 and column headings on row 13. The body starts at 17, leaving
            // rows 14 to 16 empty.
            SetMergedCells(worksheetPart, 5, "B", "Y", "Market Tonnage");
            SetMergedCells(worksheetPart, 8, "A", "D", "Tenant Name:");
            SetMergedCells(worksheetPart, 8, "F", "Y", "Market Total");
            SetMergedCells(worksheetPart, 10, "A", "C", "Duration");
            SetMergedCells(worksheetPart, 10, "F", "Y",
                _startDate.ToString("dd MMM yyyy") + " to " +
                _endDate.AddDays(-1).ToString("dd MMM yyyy"));
            SetMergedCells(worksheetPart, 13, "A", "B", "Date");
            SetMergedCells(worksheetPart, 13, "C", "F", "Time");
            SetMergedCells(worksheetPart, 13, "G", "G", "Client Code");
            SetMergedCells(worksheetPart, 13, "H", "I", "Lease Code");
            SetMergedCells(worksheetPart, 13, "J", "M", "Waste Type");
            SetMergedCells(worksheetPart, 13, "N", "N", "Loads");
            SetMergedCells(worksheetPart, 13, "O", "Q", "Quantity (Kg or Unit)");
            SetMergedCells(worksheetPart, 13, "R", "U", "Rate ($/kg or unit)");
            SetMergedCells(worksheetPart, 13, "V", "Y", "Price ($)");
            uint row = 17;

            // Each merged row takes every second sheet row, so two rows land on 17 and 19 and row
            // ends at 21. All values, including counts and amounts, are written as text.
            foreach (var item in resultProcessed.Values)
            {
                SetMergedCells(worksheetPart, row, "A", "B", $"{item.ProcessedTime.ToLocalTime():dd/MM/yyyy}");
                SetMergedCells(worksheetPart, row, "C", "F", $"{item.ProcessedTime.ToLocalTime():HHmm}");
                SetMergedCells(worksheetPart, row, "G", "G", item.ClientCode);
                SetMergedCells(worksheetPart, row, "H", "I", item.LeaseCode);
                SetMergedCells(worksheetPart, row, "J", "M", item.WasteType);
                SetMergedCells(worksheetPart, row, "N", "N", item.NumberOfLoads.ToString());
                SetMergedCells(worksheetPart, row, "O", "Q", (item.RecordedWeight ?? 0).ToString());
                // The rate column shows the row's StandardCharge, while the price column shows its
                // DisposalCharge, which merging has summed.
                SetMergedCells(worksheetPart, row, "R", "U", item.StandardCharge.ToString());
                SetMergedCells(worksheetPart, row, "V", "Y", item.DisposalCharge.ToString());
                row += 2;
            }

            // With no rows, row is still 17 and the label lands on 21; with two rows it lands on
            // 25.
            row += 4;
            SetMergedCells(worksheetPart, row, "A", "H", "Waste Type Total");
            // Only these names get a totals line, in this order. Rows with any other waste type
            // still appear in the body but count towards no total.
            string[] wasteTypesList =
            [
                "Cardboard",
                "General",
                "Organic",
                "Organic Fri Half $",
                "Pallet",
                "Plastic",
                "Polystyrene",
                "Test",
                "E-Waste"
            ];

            row += 2;
            Totals overallTotals = new Totals();
            Totals palletTotals = new Totals();
            Totals polyStyreneTotals = new Totals();
            foreach (var wasteType in wasteTypesList)
            {
                // Each name costs one database query. A name missing from WasteTypes still gets
                // its label but no figures, and it adds nothing to any total.
                var wasteTypeObject = _dbContext.WasteTypes.FirstOrDefault(w => w.Name == wasteType);
                SetMergedCells(worksheetPart, row, "A", "J", wasteType);
                if (wasteTypeObject != null)
                {
                    var filteredResults = resultProcessed.Values.Where(r => r.WasteType == wasteType);
                    int totalNumberOfLoads = filteredResults.Sum(x => x.NumberOfLoads);
                    // The nullable Sum skips rows whose weight is null.
                    decimal? totalQuantity = filteredResults.Sum(x => x.RecordedWeight);
                    // The price is the database rate times the load count, not the sum of the
                    // rows' DisposalCharge; for example, 3 loads at a rate of 25 give 75. A null
                    // rate makes the price null, so that cell prints empty and adds 0 to the
                    // totals.
                    decimal? totalPrice = wasteTypeObject.StandardCharge * totalNumberOfLoads;
                    SetMergedCells(worksheetPart, row, "N", "N", totalNumberOfLoads.ToString());
                    SetMergedCells(worksheetPart, row, "O", "Q", totalQuantity.ToString());
                    SetMergedCells(worksheetPart, row, "R", "S", wasteTypeObject.StandardCharge.ToString());
                    SetMergedCells(worksheetPart, row, "T", "X", totalPrice.ToString());

                    // Pallet and Polystyrene feed their own grand-total lines, and every other
                    // listed type feeds Grand Total(KG).
                    var relevantTotals = overallTotals;
                    if (wasteType == "Pallet") relevantTotals = palletTotals;
                    if (wasteType == "Polystyrene") relevantTotals = polyStyreneTotals;

                    relevantTotals.Loads += totalNumberOfLoads;
                    relevantTotals.Quantity += totalQuantity.GetValueOrDefault();
                    relevantTotals.Charges += totalPrice.GetValueOrDefault();
                }

                // Row advances even when the lookup fails, so each name keeps its two-row slot.
                // Starting from 27, the nine names fill rows 27 to 43, and row ends at 45.
                row += 2;
            }

            // Merges an empty band from A to V as a separator above the grand totals. It holds no
            // value because MergeCellRange only creates the corner cells.
            MergeCellRange(worksheetPart, "A", row, "V", row);
            row += 1;
            SetMergedCells(worksheetPart, row, "A", "J", "Grand Total(KG)");
            SetMergedCells(worksheetPart, row, "N", "N", overallTotals.Loads.ToString());
            SetMergedCells(worksheetPart, row, "O", "P", overallTotals.Quantity.ToString());
            SetMergedCells(worksheetPart, row, "T", "W", overallTotals.Charges.ToString());

            row += 2;
            SetMergedCells(worksheetPart, row, "A", "J", "Grand Total(Pallets)");
            SetMergedCells(worksheetPart, row, "N", "N", palletTotals.Loads.ToString());
            SetMergedCells(worksheetPart, row, "O", "P", palletTotals.Quantity.ToString());
            SetMergedCells(worksheetPart, row, "T", "W", palletTotals.Charges.ToString());

            row += 2;
            SetMergedCells(worksheetPart, row, "A", "J", "Grand Total(Polystyrene Surcharge)");
            SetMergedCells(worksheetPart, row, "N", "N", polyStyreneTotals.Loads.ToString());
            SetMergedCells(worksheetPart, row, "O", "P", polyStyreneTotals.Quantity.ToString());
            SetMergedCells(worksheetPart, row, "T", "W", polyStyreneTotals.Charges.ToString());

            row += 2;
            SetMergedCells(worksheetPart, row, "B", "Y",
                "Important note: All waste load date/ times displayed are processing times, not delivery times." +
                "\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t");
            row += 1;
            // The footer date is the server's local date at generation time, not the report range.
            SetMergedCells(worksheetPart, row, "B", "K", DateTime.Now.ToString("dddd, d MMMM yyyy"));
            SetMergedCells(worksheetPart, row, "M", "Y", "Page 1 of 1");
        }

        // Convert document to byte array
        var fileBytes = File.ReadAllBytes(tempFilePath);

        // Clean up temporary file
        try
        {
            // A failed delete is ignored, so the bytes are still returned even if the temp file
            // remains.
            File.Delete(tempFilePath);
        }
        catch (Exception)
        {
        }

        return fileBytes;
    }

    /// <summary>
    /// Writes the value as a string-typed cell in the start column, replacing any earlier value
    /// there. A merge is added only when the start and end columns differ, so calls such as G to G
    /// add none.
    /// </summary>
    private void SetMergedCells(WorksheetPart worksheetPart, uint row, string startColumn, string endColumn,
        string value)
    {
        var cell1 = InsertCellInWorksheet(startColumn, row, worksheetPart);
        cell1.CellValue = new CellValue(value);
        cell1.DataType = CellValues.String;
        if (startColumn != endColumn)
        {
            MergeCellRange(worksheetPart, startColumn, row, endColumn, row);
        }
    }

    /// <summary>
    /// Adds a merge with the two given corners to the worksheet's single MergeCells element,
    /// creating that element on first use.
    /// </summary>
    private void MergeCellRange(WorksheetPart worksheetPart, string cell1Column, uint cell1Row, string cell2Column,
        uint cell2Row)
    {
        // Get the worksheet
        var worksheet = worksheetPart.Worksheet;
        if (worksheet == null) return;

        // Ensure both cells exist
        InsertCellInWorksheet(cell1Column, cell1Row, worksheetPart);
        InsertCellInWorksheet(cell2Column, cell2Row, worksheetPart);

        // Get cell references
        string cell1Reference = cell1Column + cell1Row;
        string cell2Reference = cell2Column + cell2Row;

        // Find or create MergeCells element
        Spreadsheet.MergeCells? mergeCells;
        // The schema fixes where mergeCells may sit among the worksheet's children, so a new
        // element goes after the first of these listed elements that exists. The worksheet built
        // in DispatchAsync holds only SheetData, so here it lands right after SheetData.
        if (worksheet.Elements<Spreadsheet.MergeCells>().Count() > 0)
        {
            mergeCells = worksheet.Elements<Spreadsheet.MergeCells>().First();
        }
        else
        {
            mergeCells = new Spreadsheet.MergeCells();

            // Insert at the position required by the OpenXML schema
            if (worksheet.Elements<Spreadsheet.CustomSheetView>().Count() > 0)
            {
                worksheet.InsertAfter(mergeCells, worksheet.Elements<Spreadsheet.CustomSheetView>().First());
            }
            else if (worksheet.Elements<Spreadsheet.DataConsolidate>().Count() > 0)
            {
                worksheet.InsertAfter(mergeCells, worksheet.Elements<Spreadsheet.DataConsolidate>().First());
            }
            else if (worksheet.Elements<Spreadsheet.SortState>().Count() > 0)
            {
                worksheet.InsertAfter(mergeCells, worksheet.Elements<Spreadsheet.SortState>().First());
            }
            else if (worksheet.Elements<Spreadsheet.AutoFilter>().Count() > 0)
            {
                worksheet.InsertAfter(mergeCells, worksheet.Elements<Spreadsheet.AutoFilter>().First());
            }
            else if (worksheet.Elements<Spreadsheet.Scenarios>().Count() > 0)
            {
                worksheet.InsertAfter(mergeCells, worksheet.Elements<Spreadsheet.Scenarios>().First());
            }
            else if (worksheet.Elements<Spreadsheet.ProtectedRanges>().Count() > 0)
            {
                worksheet.InsertAfter(mergeCells, worksheet.Elements<Spreadsheet.ProtectedRanges>().First());
            }
            else if (worksheet.Elements<Spreadsheet.SheetProtection>().Count() > 0)
            {
                worksheet.InsertAfter(mergeCells, worksheet.Elements<Spreadsheet.SheetProtection>().First());
            }
            else if (worksheet.Elements<Spreadsheet.SheetCalculationProperties>().Count() > 0)
            {
                worksheet.InsertAfter(mergeCells, worksheet.Elements<Spreadsheet.SheetCalculationProperties>().First());
            }
            else
            {
                worksheet.InsertAfter(mergeCells, worksheet.Elements<Spreadsheet.SheetData>().First());
            }
        }

        // With the corners B and Y on row 5, the reference is B5:Y5.
        var mergeCell = new Spreadsheet.MergeCell()
        {
            Reference = $"{cell1Reference}:{cell2Reference}"
        };
        var cellFormat = new CellFormat();
        cellFormat.NumberFormatId = 0;
        cellFormat.FontId = 0;
        cellFormat.FillId = 0;
        cellFormat.BorderId = 0;
        cellFormat.ApplyAlignment = true;
        cellFormat.Alignment = new Alignment();
        cellFormat.Alignment.Horizontal = HorizontalAlignmentValues.Center;
        mergeCells.Append(mergeCell);
    }

    /// <summary>
    /// Returns the cell at the given column and row, creating the row and the cell when they do not
    /// exist yet.
    /// </summary>
    private Spreadsheet.Cell InsertCellInWorksheet(string columnName, uint rowIndex, WorksheetPart worksheetPart)
    {
        Spreadsheet.SheetData? sheetData = worksheetPart.Worksheet.GetFirstChild<Spreadsheet.SheetData>();
        string cellReference = columnName + rowIndex;

        Spreadsheet.Row? row;
        // Rows are looked up by RowIndex. A missing row is appended at the end of SheetData, which
        // keeps rows in ascending order only because DispatchAsync never writes above a row it has
        // already created.
        if (sheetData?.Elements<Spreadsheet.Row>().Where(r => r.RowIndex != null && r.RowIndex == rowIndex)
                .Count() != 0)
        {
            row = sheetData.Elements<Spreadsheet.Row>().Where(r => r.RowIndex != null && r.RowIndex == rowIndex)
                .First();
        }
        else
        {
            row = new Spreadsheet.Row()
            {
                RowIndex = rowIndex
            };
            sheetData.Append(row);
        }

        // An existing cell is returned as it is, so a second write to the same reference
        // overwrites its value.
        if (row.Elements<Spreadsheet.Cell>().Where(c =>
                c.CellReference != null && c.CellReference.Value == (columnName + rowIndex)).Count() > 0)
        {
            return row.Elements<Spreadsheet.Cell>().Where(c =>
                c.CellReference != null && c.CellReference.Value == cellReference).First();
        }
        else
        {
            // A new cell goes before the first cell whose reference sorts after it, ignoring case;
            // for example, C17 added to a row holding A17 and G17 goes between them. String order
            // matches column order here only because every column used is a single letter and the
            // cells in a row share one row number.
            Spreadsheet.Cell? refCell = null;
            foreach (Spreadsheet.Cell cell in row.Elements<Spreadsheet.Cell>())
            {
                if (string.Compare(cell.CellReference?.Value, cellReference, true) > 0)
                {
                    refCell = cell;
                    break;
                }
            }

            Spreadsheet.Cell newCell = new Spreadsheet.Cell() { CellReference = cellReference };
            // When no later cell exists, refCell stays null and InsertBefore appends the new cell
            // at the end of the row.
            row.InsertBefore(newCell, refCell);

            return newCell;
        }
    }

    /// <summary>
    /// Running sums for one grand-total line, each starting at zero.
    /// </summary>
    private class Totals
    {
        public int Loads;
        public decimal Quantity;
        public decimal Charges;
    }
}
