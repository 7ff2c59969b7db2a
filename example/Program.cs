// Usage: Example <workbook.xlsx> [sheet index or name]
using System.Data;
using CyreLio.Microsoft.Office.Excel;

string path = args[0];
// Opens the workbook if the file exists, or creates one at that path otherwise; a null result ends
// the run with exit code 1.
ExcelManager? excel = File.Exists(path) ? new ExcelManager(path) : ExcelManager.Create(path);
if (excel is null) return 1;

Console.WriteLine("Sheets: " + string.Join(", ", excel.workSheetList!));
excel.LoadExcel(args.Length > 1 ? args[1] : 0);
// An empty sheet or a name that matches no sheet leaves nothing to print, so the run still ends
// with 0.
if (excel.workSheet?.Dimension is null) return 0;

DataTable table = excel.GetDataTable();
Console.WriteLine(string.Join("\t", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
foreach (DataRow row in table.Rows) Console.WriteLine(string.Join("\t", row.ItemArray));
return 0;
