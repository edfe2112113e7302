/*
 * Writes .xlsx files: an empty workbook, then a named sheet holding a header row and text rows.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using SOLDETRO.Models;
using Cell = DocumentFormat.OpenXml.Spreadsheet.Cell;

namespace SOLDETRO.Services;

public class ExcelService
{
    /// <summary>Creates an empty workbook at the path (replacing any file there); returns the path.</summary>
    public string GenerateExcel(string filePath)
    {
        using var document = SpreadsheetDocument.Create(filePath, SpreadsheetDocumentType.Workbook);
        var workbook = document.AddWorkbookPart();
        workbook.Workbook = new Workbook(new Sheets());
        workbook.Workbook.Save();
        return filePath;
    }

    /// <summary>Adds a sheet with the headers on the first row and the values on the rows below.</summary>
    public void InsertDataIntoSheet(string filePath, string sheetName, ExcelStructure data)
    {
        using var document = SpreadsheetDocument.Open(filePath, true);
        var workbook = document.WorkbookPart;
        var worksheet = workbook.AddNewPart<WorksheetPart>();
        var rows = new SheetData();
        foreach (var line in new[] { data.Headers }.Concat(data.Values))
            rows.AppendChild(new Row(line.Select(text => new Cell { DataType = CellValues.InlineString, InlineString = new InlineString(new Text(text ?? "")) })));
        worksheet.Worksheet = new Worksheet(rows);
        var sheets = workbook.Workbook.GetFirstChild<Sheets>();
        uint id = sheets.Elements<Sheet>().Select(s => s.SheetId.Value).DefaultIfEmpty(0u).Max() + 1;
        sheets.AppendChild(new Sheet { Id = workbook.GetIdOfPart(worksheet), SheetId = id, Name = sheetName });
        workbook.Workbook.Save();
    }
}
