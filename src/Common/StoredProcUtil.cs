using System.Linq;

namespace Common
{
    public class StoredProcUtil
    {
        /// <summary>
        /// Returns the T-SQL of a procedure that takes one parameter a column, named as the column,
        /// and inserts them as one row into [schema].[tableName].
        /// </summary>
        public static string CreateStoredProcedureStatementForInsert(DataProviderType providerType,
            string procName, string schema, string tableName, TableColumn[] columns)
        {
            var parameters = columns.Select(c => "@" + c.ColumnName + " " + c.DbType.ToString().ToLower()
                + (c.Size > 0 ? "(" + c.Size + ")" : ""));
            var names = columns.Select(c => "[" + c.ColumnName + "]");
            var values = columns.Select(c => "@" + c.ColumnName);

            return "CREATE PROCEDURE [" + schema + "].[" + procName + "]\n    "
                + string.Join(",\n    ", parameters) + "\nAS\n"
                + "    INSERT INTO [" + schema + "].[" + tableName + "] (" + string.Join(", ", names) + ")\n"
                + "    VALUES (" + string.Join(", ", values) + ")";
        }
    }
}
