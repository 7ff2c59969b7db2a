/*
 * Opens an OLE DB connection to a database file through the ACE provider, then runs text queries
 * over that open connection and fills a new DataTable with each result, so Connect must run before
 * ReadTable. Static helpers pick a row by position or by matching a column's text.
 */
using System.Data;
using System.Data.OleDb;

namespace CyreLio.Microsoft.Office;

internal class AccessManager : IDisposable
{
    private string? oleDbConnectionString;
    private OleDbConnection? oleDbConnection;
    private OleDbCommand? command;

    public void Connect(string fileName)
    {
        oleDbConnection?.Dispose();
        oleDbConnection = new OleDbConnection();

        oleDbConnectionString = "Provider=Microsoft.ACE.OLEDB.12.0" +
                                ";Data Source=" + fileName + ";";

        this.oleDbConnection.ConnectionString = oleDbConnectionString;
        this.oleDbConnection.Open();
    }

    /// <summary>
    /// The argument is the query text; Fill leaves an already open connection open, so each call
    /// reuses the one opened by Connect.
    /// </summary>
    public DataTable ReadTable(string query)
    {
        command = new OleDbCommand();
        command.CommandType = CommandType.Text;
        command.CommandText = query;
        command.Connection = oleDbConnection;

        OleDbDataAdapter dap = new OleDbDataAdapter(command);
        DataTable dt = new DataTable();
        dap.Fill(dt);

        return dt;
    }

    public void Dispose()
    {
        oleDbConnection?.Dispose();
    }
    /// <summary>
    /// Compares each row's column value as text with cond and returns the first match or null; an
    /// unknown column name throws inside and also yields null.
    /// </summary>
    internal static DataRow? Find(DataTable dataTable, string column, string cond)
    {
        try
        {
            return dataTable.Rows.Cast<DataRow>().Where(x => x[column].ToString() == cond).FirstOrDefault();
        }
        catch (Exception)
        {
            return null;
        }
    }
    /// <summary>
    /// The index is zero-based, and an out-of-range index throws rather than returning null.
    /// </summary>
    internal static DataRow Get(DataTable dataTable, int i)
    {
        return dataTable.Rows[i];
    }
}
