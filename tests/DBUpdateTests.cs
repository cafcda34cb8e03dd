/*
 * Drives the DBUpdate form end to end on SQLite files. Each test builds its databases with
 * Execute, sets OldDBPath, clicks one button through Click, and checks both the status label text
 * and the target's rows through Rows. The constructor points the AppDomain's DataDirectory at a
 * fresh temporary folder, so the stub OleDbConnection resolves |DataDirectory| to it. Dispose
 * deletes that folder with its files, so no test sees another's databases.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using Xunit;

namespace UpdateDB.Tests
{
    /// <summary>
    /// Runs the copy jobs through the form, as the program does, on small SQLite files: the old
    /// database in a temporary folder and LoadMasterDB.mdb as the folder's |DataDirectory|.
    /// </summary>
    public class DBUpdateTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own random folder.
        /// DataDirectory, though, is process-wide AppDomain data, so this relies on the tests of
        /// this class not running at the same time.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string oldDB;
        private readonly string newDB;

        public DBUpdateTests()
        {
            Directory.CreateDirectory(this.folder);
            AppDomain.CurrentDomain.SetData("DataDirectory", this.folder);
            this.oldDB = Path.Combine(this.folder, "old.mdb");
            this.newDB = Path.Combine(this.folder, "LoadMasterDB.mdb");
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        private static void Execute(string path, string sql)
        {
            // SQLite creates the file when it is missing, so this is how both databases come into
            // being. The missing-file test uses only the stub's own existence check, never this
            // helper, on its path.
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + path))
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        private static List<string> Rows(string path, string sql)
        {
            List<string> rows = new List<string>();
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + path))
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                connection.Open();
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        object[] values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        // Each row becomes its values joined by "|". A NULL arrives as DBNull,
                        // whose text is empty, so ID 1, Name a, Size 1.5 and a NULL Added give
                        // "1|a|1.5|".
                        rows.Add(string.Join("|", values));
                    }
                }
            }
            return rows;
        }

        private static string Click(string oldDBPath, string buttonName)
        {
            using (DBUpdate form = new DBUpdate())
            {
                form.OldDBPath = oldDBPath;
                // The form must be shown, because PerformClick raises Click only when the button
                // can be selected, and that needs it visible.
                form.Show();
                ((Button)form.Controls.Find(buttonName, true)[0]).PerformClick();
                return form.Controls.Find("statusLabel", true)[0].Text;
            }
        }

        [Fact]
        public void EmptyOldDBPathAsksForTheOldDatabaseAndCopiesNothing()
        {
            Execute(this.newDB, "CREATE TABLE T (ID INTEGER PRIMARY KEY); INSERT INTO T VALUES (2);");

            // An empty path must leave the target as it was, with T still holding its single row
            // 2.
            Assert.Contains("old database", Click("", "transferButton"));
            Assert.Equal(new[] { "2" }, Rows(this.newDB, "SELECT ID FROM T"));
        }

        [Fact]
        public void TransferReplacesTheTablesBothDatabasesHold()
        {
            Execute(this.oldDB, @"CREATE TABLE Shared (ID INTEGER PRIMARY KEY, Name TEXT, Size DOUBLE);
                INSERT INTO Shared VALUES (1, 'a', 1.5); INSERT INTO Shared VALUES (2, 'b', 2.5);
                CREATE TABLE OldOnly (ID INTEGER PRIMARY KEY); INSERT INTO OldOnly VALUES (1);");
            Execute(this.newDB, @"CREATE TABLE Shared (ID INTEGER PRIMARY KEY, Name TEXT, Size DOUBLE, Added TEXT);
                INSERT INTO Shared VALUES (1, 'gone', 9.5, 'gone'); INSERT INTO Shared VALUES (7, 'gone', 9.5, 'gone');
                CREATE TABLE NewOnly (ID INTEGER PRIMARY KEY, Name TEXT); INSERT INTO NewOnly VALUES (3, 'kept');");

            // Shared exists in both files, so its target rows 1 and 7 give way to old rows 1 and
            // 2. Added, which the old table lacks, is left NULL. NewOnly exists only in the target
            // and is kept, and OldOnly is never created there.
            Assert.Equal("The database update is done.", Click(this.oldDB, "transferButton"));
            Assert.Equal(new[] { "1|a|1.5|", "2|b|2.5|" }, Rows(this.newDB, "SELECT ID, Name, Size, Added FROM Shared ORDER BY ID"));
            Assert.Equal(new[] { "3|kept" }, Rows(this.newDB, "SELECT ID, Name FROM NewOnly"));
            Assert.Empty(Rows(this.newDB, "SELECT name FROM sqlite_master WHERE name = 'OldOnly'"));
        }

        [Fact]
        public void ExtractCopiesThePlannerTablesAndJoinsThePackingTables()
        {
            Execute(this.oldDB, @"CREATE TABLE GoodsInfo (ID INTEGER PRIMARY KEY, Name TEXT); INSERT INTO GoodsInfo VALUES (1, 'Crate');
                CREATE TABLE ContainerInfo (ID INTEGER PRIMARY KEY, Name TEXT, Type TEXT, OutX DOUBLE, OutY DOUBLE, OutZ DOUBLE, Weight DOUBLE,
                    ExtendSizeLengthwize DOUBLE, ExtendSizeWidthwize DOUBLE, CornerCuboidXSize DOUBLE, CornerCuboidYSize DOUBLE, CornerCuboidZSize DOUBLE,
                    DoorHeight DOUBLE, DoorWidth DOUBLE, HathLength DOUBLE, HathHeight DOUBLE);
                INSERT INTO ContainerInfo VALUES (5, 'Box', 'Dry', 1, 2, 3, 4, 5.5, 6, 7, 8, 9, 10, 11, 12, 13);
                CREATE TABLE Task (ID INTEGER PRIMARY KEY); CREATE TABLE LoadOptions (ID INTEGER PRIMARY KEY); CREATE TABLE PackedBlock (ID INTEGER PRIMARY KEY);
                CREATE TABLE PackingGoods (ID INTEGER PRIMARY KEY, GoodsTypeRef INTEGER); INSERT INTO PackingGoods VALUES (3, 1);
                CREATE TABLE PackingContainer (ID INTEGER PRIMARY KEY, TypeRef INTEGER); INSERT INTO PackingContainer VALUES (4, 5);
                CREATE TABLE PackedUnit (ID INTEGER PRIMARY KEY, Name TEXT, PCRef INTEGER);
                INSERT INTO PackedUnit VALUES (8, 'Unit', 5); INSERT INTO PackedUnit VALUES (9, 'Orphan', 99);");
            Execute(this.newDB, @"CREATE TABLE GoodsInfo (ID INTEGER PRIMARY KEY, Name TEXT); INSERT INTO GoodsInfo VALUES (2, 'gone');
                CREATE TABLE ContainerInfo (ID INTEGER PRIMARY KEY, Name TEXT);
                CREATE TABLE Task (ID INTEGER PRIMARY KEY); CREATE TABLE LoadOptions (ID INTEGER PRIMARY KEY); CREATE TABLE PackedBlock (ID INTEGER PRIMARY KEY);
                CREATE TABLE PackingGoods (ID INTEGER PRIMARY KEY, TypeRef INTEGER, GoodsName TEXT);
                CREATE TABLE PackingContainer (ID INTEGER PRIMARY KEY, ContainerName TEXT, ExtendSizeZ DOUBLE);
                CREATE TABLE PackedUnit (ID INTEGER PRIMARY KEY, Name TEXT, ContainerName TEXT, Category TEXT, ExtendSizeZ DOUBLE, HathY DOUBLE);
                INSERT INTO PackedUnit VALUES (1, 'gone', 'gone', 'gone', 0, 0);");

            // The PackingGoods row 3 has GoodsTypeRef 1, which picks GoodsInfo 1 "Crate", and its
            // key lands in TypeRef. PackingContainer 4 has TypeRef 5, which picks ContainerInfo 5
            // "Box" and its ExtendSizeLengthwize 5.5.
            Assert.Equal("The database update is done.", Click(this.oldDB, "extractButton"));
            Assert.Equal(new[] { "1|Crate" }, Rows(this.newDB, "SELECT ID, Name FROM GoodsInfo"));
            Assert.Equal(new[] { "5|Box" }, Rows(this.newDB, "SELECT ID, Name FROM ContainerInfo"));
            Assert.Equal(new[] { "3|1|Crate" }, Rows(this.newDB, "SELECT ID, TypeRef, GoodsName FROM PackingGoods"));
            Assert.Equal(new[] { "4|Box|5.5" }, Rows(this.newDB, "SELECT ID, ContainerName, ExtendSizeZ FROM PackingContainer"));
            // PackedUnit 8 has PCRef 5, so it takes Box, Dry, 5.5 and HathHeight 13. Unit 9 points
            // at ContainerInfo 99, which does not exist, so it is dropped. The target's old row 1
            // is gone.
            Assert.Equal(new[] { "8|Unit|Box|Dry|5.5|13" }, Rows(this.newDB, "SELECT * FROM PackedUnit"));
        }

        [Fact]
        public void OldDatabaseThatIsNoFileShowsTheErrorAndKeepsTheTarget()
        {
            Execute(this.newDB, "CREATE TABLE T (ID INTEGER PRIMARY KEY); INSERT INTO T VALUES (2);");
            string missing = Path.Combine(this.folder, "missing.mdb");

            // The status text must carry the missing path, the target must keep its row, and
            // opening must not create the missing file.
            Assert.Contains(missing, Click(missing, "transferButton"));
            Assert.Equal(new[] { "2" }, Rows(this.newDB, "SELECT ID FROM T"));
            Assert.False(File.Exists(missing));
        }
    }
}
