/*
 * Stand-in for System.Data.OleDb and the Access (ACE) engine, which work on Windows only: the
 * connection string's Data Source names an SQLite database file in place of the Access file, and
 * SQLite runs the query text.
 */
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb;

public class OleDbConnection
{
    internal SqliteConnection? sqliteConnection;

    public string ConnectionString { get; set; } = "";

    public void Open()
    {
        var settings = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
        var sqlite = new SqliteConnectionStringBuilder { DataSource = (string)settings["Data Source"], Mode = SqliteOpenMode.ReadWrite };
        sqliteConnection = new SqliteConnection(sqlite.ToString());
        sqliteConnection.Open();
    }

    public void Dispose() => sqliteConnection?.Dispose();
}

public class OleDbCommand
{
    public CommandType CommandType { get; set; }
    public string CommandText { get; set; } = "";
    public OleDbConnection? Connection { get; set; }
}

public class OleDbDataAdapter(OleDbCommand selectCommand) : DbDataAdapter
{
    public new int Fill(DataTable dataTable)
    {
        using var command = selectCommand.Connection!.sqliteConnection!.CreateCommand();
        command.CommandText = selectCommand.CommandText;
        using var reader = command.ExecuteReader();
        return Fill([dataTable], reader, 0, 0);
    }
}
