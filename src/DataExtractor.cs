/*
 * Copies eight tables from one Jet database file into another, replacing the rows the target
 * already holds. ExtractData runs the copies in a fixed order. Five of them go through DirectFill,
 * which reads a source table with the same name as the target table. The other three read an inner
 * join with ContainerInfo or GoodsInfo, whose aliases rename columns to the target's names. Each
 * copy fills a keyed target DataTable, lets MoveDataOneByOne mark the old rows deleted and add
 * name-matched copies, then has an OleDbCommandBuilder write the deletes and inserts back.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace UpdateDB
{
    public class DataExtractor
    {
        public DataExtractor()
        {
        }

        /// <summary>
        /// source and target are file paths appended after Data Source= in a Jet connection string.
        /// Each step writes its table before the next begins, so an exception leaves earlier tables
        /// already replaced and later ones untouched.
        /// </summary>
        internal static void ExtractData(string source, string target)
        {
            DataExtractor.ExtractGoodsInfo(source, target);
            DataExtractor.ExtractContainerInfo(source, target);
            DataExtractor.ExtractLoadingTask(source, target);
            DataExtractor.ExtractLoadingControl(source, target);
            DataExtractor.ExtractPackingGoods(source, target);
            DataExtractor.ExtractPackingContainer(source, target);
            DataExtractor.ExtractPackedUnit(source, target);
            DataExtractor.ExtractPackedBlock(source, target);
        }

        private static void ExtractLoadingControl(string source, string target)
        {
            DataExtractor.DirectFill(source, target, "LoadOptions");
        }

        private static void ExtractPackedBlock(string source, string target)
        {
            DataExtractor.DirectFill(source, target, "PackedBlock");
        }

        /// <summary>
        /// The join is inner, so PackedUnit rows whose PCRef has no matching ContainerInfo ID are
        /// not copied, and they disappear from the target because all old target rows are deleted.
        /// </summary>
        private static void ExtractPackedUnit(string source, string target)
        {
            string str = "PackedUnit";
            string sourceConnStr = string.Concat("Provider=Microsoft.Jet.OleDb.4.0;Persist Security Info=False;Data Source=", source);
            DataSet dataSet = new DataSet();
            OleDbConnection oleDbConnection = new OleDbConnection(sourceConnStr);
            OleDbCommand oleDbCommand = oleDbConnection.CreateCommand();
            // Aliases bring container fields under the target's column names, e.g.
            // ContainerInfo.DoorWidth lands in DoorX and ExtendSizeLengthwize in ExtendSizeZ. ID
            // and Name exist in both tables, so they are named from PackedUnit explicitly, and the
            // container's Name goes to ContainerName.
            oleDbCommand.CommandText = string.Format("Select {0}.*,{1}.*, {0}.ID AS [ID],{0}.Name AS Name,{1}.Name AS ContainerName,{1}.Type AS Category, {1}.OutX AS ContainerOutX,{1}.OutY AS ContainerOutY, {1}.OutZ AS ContainerOutZ,{1}.Weight AS ContainerWeight,{1}.ExtendSizeLengthwize AS ExtendSizeZ,{1}.ExtendSizeWidthwize AS ExtendSizeX, {1}.CornerCuboidXSize AS CornerX,{1}.CornerCuboidYSize AS CornerY, {1}.CornerCuboidZSize AS CornerZ,{1}.DoorHeight AS DoorY,{1}.DoorWidth AS DoorX,{1}.HathLength AS HathZ,{1}.HathHeight AS HathY From ({0} INNER JOIN {1} ON {0}.PCRef ={1}.ID )", "PackedUnit", "ContainerInfo");
            OleDbDataAdapter oleDbDataAdapter = new OleDbDataAdapter(oleDbCommand);
            oleDbDataAdapter.Fill(dataSet, str);
            string targetConnStr = string.Concat("Provider=Microsoft.Jet.OleDb.4.0;Persist Security Info=False;Data Source=", target);
            OleDbConnection oleDbConnection1 = new OleDbConnection(targetConnStr);
            OleDbDataAdapter oleDbDataAdapter1 = new OleDbDataAdapter(string.Format("Select * From {0}", str), oleDbConnection1);
            OleDbCommandBuilder oleDbCommandBuilder = new OleDbCommandBuilder(oleDbDataAdapter1);
            oleDbCommandBuilder.QuotePrefix = "[";
            oleDbCommandBuilder.QuoteSuffix = "]";
            // AddWithKey makes Fill load the target's primary key and column constraints, so added
            // rows are checked against them.
            oleDbDataAdapter1.MissingSchemaAction = MissingSchemaAction.AddWithKey;
            DataSet dataSet1 = new DataSet();
            oleDbDataAdapter1.Fill(dataSet1, str);
            DataExtractor.MoveDataOneByOne(dataSet.Tables[str], dataSet1.Tables[str]);
            // No commands are assigned here, so the attached command builder generates them when
            // Update runs, sending deletes for the old rows and inserts for the copied ones.
            oleDbDataAdapter1.Update(dataSet1, str);
            dataSet1.AcceptChanges();
        }

        /// <summary>
        /// Joins on TypeRef rather than PCRef; PackingContainer rows without a matching
        /// ContainerInfo ID are dropped.
        /// </summary>
        private static void ExtractPackingContainer(string source, string target)
        {
            string str = "PackingContainer";
            string sourceConnStr = string.Concat("Provider=Microsoft.Jet.OleDb.4.0;Persist Security Info=False;Data Source=", source);
            DataSet dataSet = new DataSet();
            OleDbConnection oleDbConnection = new OleDbConnection(sourceConnStr);
            OleDbCommand oleDbCommand = oleDbConnection.CreateCommand();
            // Uses the same renaming scheme as PackedUnit, but only for category, extension, door
            // and hatch fields; ID is taken from PackingContainer.
            oleDbCommand.CommandText = string.Format("Select {0}.*,{1}.*,{1}.Name AS ContainerName,{0}.ID As [ID],{1}.Type As Category,{1}.ExtendSizeLengthwize AS ExtendSizeZ,{1}.ExtendSizeWidthwize AS ExtendSizeX,{1}.DoorHeight AS DoorY,{1}.DoorWidth AS DoorX,{1}.HathLength AS HathZ,{1}.HathHeight AS HathY From ({0} INNER JOIN {1} ON {0}.TypeRef = {1}.ID)", "PackingContainer", "ContainerInfo");
            OleDbDataAdapter oleDbDataAdapter = new OleDbDataAdapter(oleDbCommand);
            oleDbDataAdapter.Fill(dataSet, str);
            string targetConnStr = string.Concat("Provider=Microsoft.Jet.OleDb.4.0;Persist Security Info=False;Data Source=", target);
            OleDbConnection oleDbConnection1 = new OleDbConnection(targetConnStr);
            OleDbDataAdapter oleDbDataAdapter1 = new OleDbDataAdapter(string.Format("Select * From {0}", str), oleDbConnection1);
            OleDbCommandBuilder oleDbCommandBuilder = new OleDbCommandBuilder(oleDbDataAdapter1);
            oleDbCommandBuilder.QuotePrefix = "[";
            oleDbCommandBuilder.QuoteSuffix = "]";
            oleDbDataAdapter1.MissingSchemaAction = MissingSchemaAction.AddWithKey;
            DataSet dataSet1 = new DataSet();
            oleDbDataAdapter1.Fill(dataSet1, str);
            DataExtractor.MoveDataOneByOne(dataSet.Tables[str], dataSet1.Tables[str]);
            oleDbDataAdapter1.Update(dataSet1, str);
            dataSet1.AcceptChanges();
        }

        /// <summary>
        /// Inner join on GoodsTypeRef, so goods whose type is missing from GoodsInfo are not
        /// copied.
        /// </summary>
        private static void ExtractPackingGoods(string source, string target)
        {
            string str = "PackingGoods";
            string sourceConnStr = string.Concat("Provider=Microsoft.Jet.OleDb.4.0;Persist Security Info=False;Data Source=", source);
            DataSet dataSet = new DataSet();
            OleDbConnection oleDbConnection = new OleDbConnection(sourceConnStr);
            OleDbCommand oleDbCommand = oleDbConnection.CreateCommand();
            oleDbCommand.CommandType = CommandType.Text;
            // GoodsTypeRef is repeated as TypeRef and the goods Name as GoodsName to match target
            // columns; ID is named from PackingGoods because GoodsInfo has one too.
            oleDbCommand.CommandText = string.Format("SELECT {0}.*,{1}.*,{0}.GoodsTypeRef AS TypeRef,{0}.ID AS [ID],{1}.Name AS GoodsName  FROM  ({0} INNER JOIN {1} ON {0}.GoodsTypeRef = {1}.ID) ", "PackingGoods", "GoodsInfo");
            OleDbDataAdapter oleDbDataAdapter = new OleDbDataAdapter(oleDbCommand);
            oleDbDataAdapter.Fill(dataSet, str);
            string targetConnStr = string.Concat("Provider=Microsoft.Jet.OleDb.4.0;Persist Security Info=False;Data Source=", target);
            OleDbConnection oleDbConnection1 = new OleDbConnection(targetConnStr);
            OleDbDataAdapter oleDbDataAdapter1 = new OleDbDataAdapter(string.Format("Select * From {0}", str), oleDbConnection1);
            OleDbCommandBuilder oleDbCommandBuilder = new OleDbCommandBuilder(oleDbDataAdapter1);
            oleDbCommandBuilder.QuotePrefix = "[";
            oleDbCommandBuilder.QuoteSuffix = "]";
            oleDbDataAdapter1.MissingSchemaAction = MissingSchemaAction.AddWithKey;
            DataSet dataSet1 = new DataSet();
            oleDbDataAdapter1.Fill(dataSet1, str);
            DataExtractor.MoveDataOneByOne(dataSet.Tables[str], dataSet1.Tables[str]);
            oleDbDataAdapter1.Update(dataSet1, str);
            dataSet1.AcceptChanges();
        }

        private static void ExtractLoadingTask(string source, string target)
        {
            DataExtractor.DirectFill(source, target, "Task");
        }

        private static void ExtractContainerInfo(string source, string target)
        {
            DataExtractor.DirectFill(source, target, "ContainerInfo");
        }

        private static void ExtractGoodsInfo(string source, string target)
        {
            DataExtractor.DirectFill(source, target, "GoodsInfo");
        }

        /// <summary>
        /// Replaces every row of a table that has the same name in both files. Unlike the joined
        /// copies, it builds its commands up front and sends only the changed rows.
        /// </summary>
        private static void DirectFill(string source, string target, string tableName)
        {
            string sourceConnStr = string.Concat("Provider=Microsoft.Jet.OleDb.4.0;Persist Security Info=False;Data Source=", source);
            DataSet dataSet = new DataSet();
            OleDbConnection oleDbConnection = new OleDbConnection(sourceConnStr);
            OleDbCommand oleDbCommand = oleDbConnection.CreateCommand();
            oleDbCommand.CommandText = string.Format("Select * From {0}", tableName);
            OleDbDataAdapter oleDbDataAdapter = new OleDbDataAdapter(oleDbCommand);
            oleDbDataAdapter.Fill(dataSet, tableName);
            string targetConnStr = string.Concat("Provider=Microsoft.Jet.OleDb.4.0;Persist Security Info=False;Data Source=", target);
            OleDbConnection oleDbConnection1 = new OleDbConnection(targetConnStr);
            OleDbDataAdapter oleDbDataAdapter1 = new OleDbDataAdapter(string.Format("Select * From {0}", tableName), oleDbConnection1);
            OleDbCommandBuilder oleDbCommandBuilder = new OleDbCommandBuilder(oleDbDataAdapter1);
            oleDbCommandBuilder.QuotePrefix = "[";
            oleDbCommandBuilder.QuoteSuffix = "]";
            // Building the commands here reads the target schema. A table with no primary key
            // makes GetUpdateCommand and GetDeleteCommand throw, so any table passed in needs one.
            oleDbDataAdapter1.InsertCommand = oleDbCommandBuilder.GetInsertCommand();
            oleDbDataAdapter1.UpdateCommand = oleDbCommandBuilder.GetUpdateCommand();
            oleDbDataAdapter1.DeleteCommand = oleDbCommandBuilder.GetDeleteCommand();
            oleDbDataAdapter1.MissingSchemaAction = MissingSchemaAction.AddWithKey;
            DataSet dataSet1 = new DataSet();
            oleDbDataAdapter1.Fill(dataSet1, tableName);
            DataExtractor.MoveDataOneByOne(dataSet.Tables[tableName], dataSet1.Tables[tableName]);
            DataTable changes = dataSet1.Tables[tableName].GetChanges();
            // GetChanges returns null when nothing was deleted or added, e.g. when both tables are
            // empty, and Update is then skipped.
            if (changes != null)
            {
                oleDbDataAdapter1.Update(changes);
            }
            dataSet1.AcceptChanges();
        }

        /// <summary>
        /// Target columns missing from the source keep their default value, and source columns
        /// missing from the target are ignored.
        /// </summary>
        private static void MoveDataOneByOne(DataTable dtSource, DataTable dtTarget)
        {
            foreach (DataRow dataRow in dtTarget.Rows)
            {
                // Freshly filled rows are Unchanged, so Delete only flags them and leaves them in
                // the collection, which keeps this foreach valid. The adapter later turns them
                // into DELETE statements.
                dataRow.Delete();
            }
            foreach (DataRow current in dtSource.Rows)
            {
                DataRow dataRow1 = dtTarget.NewRow();
                foreach (DataColumn column in dtTarget.Columns)
                {
                    if (!dtSource.Columns.Contains(column.ColumnName))
                    {
                        continue;
                    }
                    // Columns match by name only, regardless of position. A value that cannot
                    // convert to the target column's type throws here.
                    dataRow1[column.ColumnName] = current[column.ColumnName];
                }
                dataRow1.EndEdit();
                dtTarget.Rows.Add(dataRow1);
            }
        }
    }
}
