/*
 * Tests ExcelManager against small workbooks that the Book helper writes with EPPlus into a
 * per-instance temporary directory. Each test builds its files, opens them through the manager,
 * and checks the sheet list, the selected sheet, the DataTable read from it, header lookup, saving
 * and switching files. The call order the tests follow is construct, which lists the sheets unless
 * false is passed, then LoadExcel to pick a sheet, then GetDataTable, or edits followed by Save.
 */
using CyreLio.Microsoft.Office.Excel;
using OfficeOpenXml;

public class ExcelManagerTests
{
    /// <summary>
    /// Each test instance gets its own directory, so same-named files such as people.xlsx from
    /// different tests never collide.
    /// </summary>
    private readonly string dir = Directory.CreateTempSubdirectory().FullName;

    // Writes a workbook with a sheet per name, each holding the given rows from A1.
    private string Book(string name, params (string Sheet, object[][] Rows)[] sheets)
    {
        string path = Path.Combine(dir, name);
        using var package = new ExcelPackage();
        foreach (var (sheet, rows) in sheets)
        {
            var ws = package.Workbook.Worksheets.Add(sheet);
            // EPPlus cell indexes are one-based, so rows[0][0] lands in A1.
            for (int r = 0; r < rows.Length; r++)
                for (int c = 0; c < rows[r].Length; c++) ws.Cells[r + 1, c + 1].Value = rows[r][c];
        }
        package.SaveAs(new FileInfo(path));
        return path;
    }

    /// <summary>
    /// People puts a header row over an integer age and a fractional age, and names its second
    /// sheet "7" so that a name can look like an index.
    /// </summary>
    private string People() => Book("people.xlsx",
        ("People", [["Name", "Age"], ["Ann", 31], ["Bob", 4.5]]), ("7", [["City"], ["Oslo"]]));

    [Fact]
    public void CreateWritesAOneSheetWorkbook()
    {
        string path = Path.Combine(dir, "new.xlsx");
        var excel = ExcelManager.Create(path);
        Assert.True(File.Exists(path));
        // A new workbook holds one sheet named Worksheet 1, and because that sheet is empty the
        // table has no columns.
        Assert.Equal(["Worksheet 1"], excel!.workSheetList!);
        excel.LoadExcel(0);
        Assert.Equal(0, excel.GetDataTable().Columns.Count);
    }

    [Fact]
    public void CreateOnAnUnwritablePathLogsAndGivesNull()
    {
        var error = new StringWriter();
        // Standard error is redirected so the failure report can be checked, and the missing
        // subdirectory makes writing the file fail.
        Console.SetError(error);
        Assert.Null(ExcelManager.Create(Path.Combine(dir, "missing", "new.xlsx")));
        Assert.Contains("DirectoryNotFoundException", error.ToString());
    }

    [Fact]
    public void LoadExcelSelectsBySheetIndexOrName()
    {
        string path = People();
        var excel = new ExcelManager(path);
        Assert.Equal(["People", "7"], excel.workSheetList!);
        // Construction lists the sheets but selects none until LoadExcel runs.
        Assert.Null(excel.workSheet);
        excel.LoadExcel(1);
        Assert.Equal("7", excel.workSheet!.Name);
        excel.LoadExcel("People");
        Assert.Equal("People", excel.workSheet!.Name);
        // An unknown name clears the selection instead of keeping the previous sheet.
        excel.LoadExcel("Nope");
        Assert.Null(excel.workSheet);

        // Passing false defers reading the sheet names until PreLoadExcel is called.
        var later = new ExcelManager(path, false);
        Assert.Null(later.workSheetList);
        later.PreLoadExcel();
        Assert.Equal(2, later.workSheetList!.Length);
    }

    [Fact]
    public void AnIndexPastTheLastSheetFallsBackToTheName()
    {
        var excel = new ExcelManager(People());
        // With only two sheets, "7" is no valid index, so the manager matches it as a name.
        excel.LoadExcel("7");
        Assert.Equal("7", excel.workSheet!.Name);
    }

    [Fact]
    public void GetDataTableReadsTheSheetAsText()
    {
        var excel = new ExcelManager(People());
        excel.LoadExcel(0);
        var table = excel.GetDataTable();
        Assert.Equal("Age", table.Columns[1].ColumnName);
        // With headers on, the first sheet row becomes the column names, so Rows[1] is Bob, and
        // the number 4.5 arrives as the text "4.5".
        Assert.Equal(["Bob", "4.5"], table.Rows[1].ItemArray);

        table = excel.GetDataTable(false);
        // With false, columns get generated names such as Column 2, and the header row stays in as
        // data row 0.
        Assert.Equal("Column 2", table.Columns[1].ColumnName);
        Assert.Equal(["Name", "Age"], table.Rows[0].ItemArray);
        Assert.Equal("31", table.Rows[1][1]);

        // B1 holds no header text, yet all three values of the data row, including the middle one,
        // are expected to be kept.
        excel = new ExcelManager(Book("gap.xlsx", ("S", [["Name", null!, "City"], ["Ann", "x", "Oslo"]])));
        excel.LoadExcel(0);
        Assert.Equal(["Ann", "x", "Oslo"], excel.GetDataTable().Rows[0].ItemArray);
    }

    [Fact]
    public void RepeatedHeaderTextsMakeGetDataTableThrow()
    {
        var excel = new ExcelManager(Book("twice.xlsx", ("S", [["A", "A"], [1, 2]])));
        excel.LoadExcel(0);
        // Two header cells that both read A are expected to make reading fail, and ThrowsAny
        // accepts whatever exception type results.
        Assert.ThrowsAny<Exception>(() => excel.GetDataTable());
    }

    [Fact]
    public void GetColumnByHeaderGivesTheZeroBasedPosition()
    {
        var excel = new ExcelManager(People());
        // Before any header is set, the lookup gives -1.
        Assert.Equal(-1, excel.GetColumnByHeader("Age"));
        excel.header = ["Name", "Age", "City"];
        // The header is set by hand here; City is third, so its zero-based position is 2.
        Assert.Equal(2, excel.GetColumnByHeader("City"));
        Assert.Equal(-1, excel.GetColumnByHeader("Nope"));
    }

    [Fact]
    public void SaveWritesChangesThatANewManagerReads()
    {
        string path = People();
        var excel = new ExcelManager(path);
        excel.LoadExcel(0);
        // Cells[2, 1] is A2, the first data cell under Name, so the reloaded table's row 0, column
        // 0 reads Eve.
        excel.workSheet!.Cells[2, 1].Value = "Eve";
        excel.Save();

        var again = new ExcelManager(path);
        again.LoadExcel(0);
        Assert.Equal("Eve", again.GetDataTable().Rows[0][0]);
    }

    [Fact]
    public void SetExcelFileLocationReloadsOnlyWhenLoaded()
    {
        string path = People(), other = Book("other.xlsx", ("Only", [["X"]]));
        var excel = new ExcelManager(path);
        excel.LoadExcel(0);
        excel.header = ["Name"];
        // Because this manager was loaded, switching files re-reads the sheet list and clears both
        // the selected sheet and the header.
        excel.SetExcelFileLocation(other);
        Assert.Equal(other, excel.GetExcelFileLocation());
        Assert.Equal(["Only"], excel.workSheetList!);
        Assert.Null(excel.workSheet);
        Assert.Null(excel.header);

        var unloaded = new ExcelManager(path, false);
        // An unloaded manager only records the new path, and ReloadExcel then reads that file's
        // sheet list.
        unloaded.SetExcelFileLocation(other);
        Assert.Null(unloaded.workSheetList);
        unloaded.ReloadExcel();
        Assert.Equal(["Only"], unloaded.workSheetList!);
    }
}
