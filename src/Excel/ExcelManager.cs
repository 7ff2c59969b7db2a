/*
 * Wraps one EPPlus workbook file: the constructor, and Create after writing a new one-sheet
 * workbook, load the package and the list of sheet names, and LoadExcel can also select the
 * current sheet by index or name. GetDataTable copies that selected sheet into a DataTable as
 * text, so a sheet must be selected first. ReloadExcel clears the sheet and header, then loads
 * names without selecting a sheet.
 */
using CyreLio.Logging;
using OfficeOpenXml;
using System.Data;

namespace CyreLio.Microsoft.Office.Excel;

public class ExcelManager
{
    public string fileLoc;
    public ExcelWorksheet? workSheet;
    private ExcelWorkbook? workBook;
    private ExcelPackage? xlPackage;
    public string[]? workSheetList;
    public string[]? header;

    public ExcelManager(string? fileLoc, bool loadExcel = true)
    {
        // The license context must be set before any package is built, which is why Create sets it
        // too.
        ExcelPackage.LicenseContext = LicenseContext.Commercial;
        this.fileLoc = fileLoc;
        if (loadExcel) PreLoadExcel();
    }

    public static ExcelManager? Create(string? fileLoc)
    {
        try
        {
            ExcelPackage.LicenseContext = LicenseContext.Commercial;
            // SaveAs writes the new file, then the constructor reopens it; any failure is logged
            // and gives null.
            using ExcelPackage excel = new() { Workbook = { Worksheets = { "Worksheet 1" } } };
            excel.SaveAs(new FileInfo(fileLoc ?? ""));

            return new ExcelManager(fileLoc);
        }
        catch (Exception ex)
        {
            Logger.Error($"{ex}");
            return null;
        }
    }

    public void Save()
    {
        xlPackage.Save();
    }

    public void SetExcelFileLocation(string fileLoc)
    {
        this.fileLoc = fileLoc;
        // Reloads only once something is loaded; otherwise the new path is used by the next load.
        if (this.workBook != null || this.workSheet != null) this.ReloadExcel();
    }
    public string GetExcelFileLocation()
    {
        return this.fileLoc;
    }
    public void ReloadExcel()
    {
        this.UnloadExcel();
        this.LoadExcel(null);
    }

    public void PreLoadExcel()
    {
        this.LoadExcel(null);
    }

    public void LoadExcel(object? workSheetId = null)
    {
        xlPackage?.Dispose();
        xlPackage = new ExcelPackage(new FileInfo(fileLoc ?? ""));
        workBook = xlPackage.Workbook;
        workSheetList = workBook.Worksheets.Select(x => x.Name).ToArray(); //Get all worksheet names
        if (workSheetId is null) return; //stop if no id given

        try
        {

            // Text that parses as an integer is used as a sheet index, so a sheet named "2" is
            // reached by position; if that lookup throws, the catch retries by name.
            if (int.TryParse(workSheetId.ToString(), out int i))
            {
                workSheet = workBook.Worksheets[i];
            }
            else
            {
                workSheet = FindWorkSheetByName(workSheetId.ToString() ?? "");
            }
        }
        catch (Exception)
        {
            workSheet = FindWorkSheetByName(workSheetId.ToString() ?? "");
        }

    }

    public void UnloadExcel()
    {
        this.workSheet = null;
        this.workBook = null;
        this.header = null;
        this.xlPackage?.Dispose();
        this.xlPackage = null;
    }

    private ExcelWorksheet? FindWorkSheetByName(string workSheetId)
    {
        try
        {
            return workBook.Worksheets.Where(x => x.Name == workSheetId).FirstOrDefault();
        }
        catch (Exception)
        {
            throw;
        }
    }
    /// <summary>
    /// Pairs each header with its zero-based position and returns the position of the first exact
    /// match, or -1 when none matches or no header is set.
    /// </summary>
    public int GetColumnByHeader(string header)
    {
        try
        {
            return this.header.Select((x, i) => new KeyValuePair<int, string>(i, x)).Where(x => x.Value == header).DefaultIfEmpty(new KeyValuePair<int, string>(-1, header)).First().Key;
        }
        catch (Exception)
        {
            return -1;
        }
    }

    /// <summary>
    /// Columns span from 1 to the last used column; without headers they are named from the column
    /// number, so column 3 gives "Column 3". Repeated header texts make Columns.Add throw; an empty
    /// sheet gives an empty table.
    /// </summary>
    public DataTable GetDataTable(bool hasHeader = true)
    {
        DataTable tbl = new DataTable();
        if (this.workSheet.Dimension is null) return tbl;
        foreach (var firstRowCell in Enumerable.Range(1, this.workSheet.Dimension.End.Column).Select(c => workSheet.Cells[1, c]))
        {
            tbl.Columns.Add(hasHeader
                ? firstRowCell.Text
                : string.Format("Column {0}", firstRowCell.Start.Column));
        }
        var startRow = hasHeader ? 2 : 1;
        for (int rowNum = startRow; rowNum <= this.workSheet.Dimension.End.Row; rowNum++)
        {
            var wsRow = this.workSheet.Cells[rowNum, 1, rowNum, this.workSheet.Dimension.End.Column];
            DataRow? row = tbl.Rows.Add();
            foreach (var cell in wsRow)
            {
                // Sheet columns are one-based and table columns zero-based, so sheet column 1
                // fills table column 0; Text stores the formatted display text.
                row[cell.Start.Column - 1] = cell.Text;
            }
        }
        return tbl;
    }
}
