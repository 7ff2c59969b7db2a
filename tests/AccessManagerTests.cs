/*
 * Tests AccessManager against a SQLite database file that is built fresh for each test. The
 * constructor writes an Items table of three rows into a new temporary directory and connects to
 * it before any test method runs. One test checks that ReadTable runs free SELECT text on that
 * connection. The other checks row picking by zero-based position with Get and by column value
 * with Find.
 */
using CyreLio.Microsoft.Office;
using Microsoft.Data.Sqlite;

public class AccessManagerTests
{
    private readonly AccessManager access = new();

    public AccessManagerTests()
    {
        string path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "shop.db");
        // The using block disposes this setup connection before Connect opens its own connection
        // on the same file.
        using (var db = new SqliteConnection("Data Source=" + path))
        {
            db.Open();
            var create = db.CreateCommand();
            create.CommandText = "CREATE TABLE Items (Id INTEGER, Name TEXT, Price REAL);" +
                                 "INSERT INTO Items VALUES (1, 'Pen', 1.5), (2, 'Ink', 4), (3, 'Pad', 2.25);";
            create.ExecuteNonQuery();
        }
        access.Connect(path);
    }

    [Fact]
    public void ReadTableRunsQueriesOnTheOpenConnection()
    {
        var all = access.ReadTable("SELECT * FROM Items");
        Assert.Equal(["Id", "Name", "Price"], all.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
        Assert.Equal(3, all.Rows.Count);

        var cheap = access.ReadTable("SELECT Name FROM Items WHERE Price < 2");
        // Only Pen (1.5) is under 2, because Ink is 4 and Pad is 2.25.
        Assert.Equal("Pen", Assert.Single(cheap.Rows.Cast<System.Data.DataRow>())[0]);
    }

    [Fact]
    public void GetAndFindPickRows()
    {
        var items = access.ReadTable("SELECT * FROM Items");
        // Index 1 is the second inserted row, Ink, while index 3 is past the three rows and
        // throws.
        Assert.Equal("Ink", AccessManager.Get(items, 1)["Name"]);
        Assert.Throws<IndexOutOfRangeException>(() => AccessManager.Get(items, 3));
        // SQLite INTEGER values come back as long, so the expected Id is 3L, not 3.
        Assert.Equal(3L, AccessManager.Find(items, "Name", "Pad")!["Id"]);
        // Find gives null both when no row matches and, on the next line, when the column does not
        // exist.
        Assert.Null(AccessManager.Find(items, "Name", "Cap"));
        Assert.Null(AccessManager.Find(items, "Colour", "Pad"));
    }
}
