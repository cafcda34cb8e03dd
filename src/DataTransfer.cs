/*
 * Copies data from an old Jet database into a new one, table by table. TransformData lists the new
 * file's user tables. For each one whose name also exists in the old file, ObtainDataFromOldDB
 * replaces the new table's rows with the old ones. Columns match by name, so columns found only in
 * the new schema keep their defaults and columns found only in the old one are dropped.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace UpdateDB
{
    public class DataTransfer
    {
        public DataTransfer()
        {
        }

        /// <summary>
        /// Tables that exist only in the old file are never visited, since the loop runs over the
        /// new file's schema.
        /// </summary>
        internal static void TransformData(string oldDB, string newDB)
        {
            string newConnStr = string.Concat("Provider=Microsoft.Jet.OleDb.4.0;user id=Admin;Data Source=", newDB);
            DataTable schemaTable = DataTransfer.GetSchemaTable(newConnStr);
            foreach (DataRow row in schemaTable.Rows)
            {
                string tableName = row["Table_Name"].ToString();
                if (!DataTransfer.HaveTableWithThisName(oldDB, tableName))
                {
                    continue;
                }
                DataTransfer.ObtainDataFromOldDB(tableName, newDB, oldDB);
            }
        }

        /// <summary>
        /// Reopens the old file and rereads its table list on every call. String Equals is
        /// case-sensitive, so Goods and goods do not match.
        /// </summary>
        private static bool HaveTableWithThisName(string oldDB, string tableName)
        {
            string oldConnStr = string.Concat("Provider=Microsoft.Jet.OleDb.4.0;user id=Admin;Data Source=", oldDB);
            foreach (DataRow row in DataTransfer.GetSchemaTable(oldConnStr).Rows)
            {
                if (!row["Table_Name"].Equals(tableName))
                {
                    continue;
                }
                return true;
            }
            return false;
        }

        private static void ObtainDataFromOldDB(string tableName, string newDB, string oldDB)
        {
            string newConnStr = string.Concat("Provider=Microsoft.Jet.OleDb.4.0;Persist Security Info=False;Data Source=", newDB);
            string oldConnStr = string.Concat("Provider=Microsoft.Jet.OleDb.4.0;Persist Security Info=False;Data Source=", oldDB);
            // Doubling ] lets any name sit inside brackets, e.g. Order Details becomes [Order
            // Details] and A]B becomes [A]]B].
            string quotedName = tableName.Replace("]", "]]");
            DataSet dataSet = new DataSet();
            DataSet dataSet1 = new DataSet();
            OleDbConnection oleDbConnection = new OleDbConnection(oldConnStr);
            OleDbDataAdapter oleDbDataAdapter = new OleDbDataAdapter();
            OleDbCommand oleDbCommand = oleDbConnection.CreateCommand();
            oleDbCommand.CommandType = CommandType.Text;
            oleDbCommand.CommandText = string.Format("Select * From [{0}]", quotedName);
            oleDbDataAdapter.SelectCommand = oleDbCommand;
            oleDbDataAdapter.Fill(dataSet1, tableName);
            OleDbConnection oleDbConnection1 = new OleDbConnection(newConnStr);
            OleDbDataAdapter oleDbDataAdapter1 = new OleDbDataAdapter(string.Format("Select * From [{0}]", quotedName), oleDbConnection1);
            OleDbCommandBuilder oleDbCommandBuilder = new OleDbCommandBuilder(oleDbDataAdapter1);
            oleDbCommandBuilder.QuotePrefix = "[";
            oleDbCommandBuilder.QuoteSuffix = "]";
            oleDbDataAdapter1.InsertCommand = oleDbCommandBuilder.GetInsertCommand();
            oleDbDataAdapter1.UpdateCommand = oleDbCommandBuilder.GetUpdateCommand();
            oleDbDataAdapter1.DeleteCommand = oleDbCommandBuilder.GetDeleteCommand();
            // Opening the connection once lets Fill and Update share it, and the finally block
            // closes it even if the copy throws.
            oleDbConnection1.Open();
            try
            {
                oleDbDataAdapter1.Fill(dataSet, tableName);
                DataTransfer.MoveDataOneByOne(dataSet1.Tables[tableName], dataSet.Tables[tableName]);
                // Tables[0] is the only table in dataSet, the one just filled.
                oleDbDataAdapter1.Update(dataSet.Tables[0]);
            }
            finally
            {
                oleDbConnection1.Close();
            }
        }

        /// <summary>
        /// Old rows are flagged deleted rather than removed, so Update sends a DELETE for each one
        /// and an INSERT for each copied row.
        /// </summary>
        private static void MoveDataOneByOne(DataTable dt, DataTable desTable)
        {
            foreach (DataRow dataRow in desTable.Rows)
            {
                dataRow.Delete();
            }
            foreach (DataRow current in dt.Rows)
            {
                DataRow dataRow1 = desTable.NewRow();
                foreach (DataColumn column in desTable.Columns)
                {
                    if (!dt.Columns.Contains(column.ColumnName))
                    {
                        continue;
                    }
                    dataRow1[column.ColumnName] = current[column.ColumnName];
                }
                dataRow1.EndEdit();
                desTable.Rows.Add(dataRow1);
            }
        }

        private static DataTable GetSchemaTable(string connStr)
        {
            DataTable oleDbSchemaTable;
            using (OleDbConnection oleDbConnection = new OleDbConnection(connStr))
            {
                oleDbConnection.Open();
                // The restriction keeps only rows of type TABLE, leaving out views and system
                // tables; the returned DataTable stays usable after the connection is disposed.
                oleDbSchemaTable = oleDbConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
            }
            return oleDbSchemaTable;
        }
    }
}
