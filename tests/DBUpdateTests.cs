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
                form.Show();
                ((Button)form.Controls.Find(buttonName, true)[0]).PerformClick();
                return form.Controls.Find("statusLabel", true)[0].Text;
            }
        }

        [Fact]
        public void EmptyOldDBPathAsksForTheOldDatabaseAndCopiesNothing()
        {
            Execute(this.newDB, "CREATE TABLE T (ID INTEGER PRIMARY KEY); INSERT INTO T VALUES (2);");

            Assert.Contains("old database", Click("", "transferButton"));
            Assert.Equal(new[] { "2" }, Rows(this.newDB, "SELECT ID FROM T"));
        }
    }
}
