/*
 * Moves citation data between SQL Server and a citation parser. GetCitationText runs
 * caller-supplied SQL and returns an open reader. CreateProcedureToSaveParserResult builds and
 * registers an insert procedure over one output table, and SaveParserResult calls that procedure
 * once per parsed citation. Both of those methods use the procedure name in
 * SaveResultProcedureName, so the create method must have run against the same database before any
 * save. Callers should pass the same field names to both. Every method looks up its connection
 * string by name in the application configuration.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

using System.Configuration;

using Common;

namespace DAL.ETL
{
    public class CitationParserDALC
    {
        /// <summary>
        /// This one name links the save method to the procedure that
        /// CreateProcedureToSaveParserResult builds.
        /// </summary>
        private const string SaveResultProcedureName = "CitationParserResultInsert";

        /// <param name="connName">data source</param>
        public static IDataReader GetCitationText(string connName, string sql)
        {
            // If the name is missing from the configuration, the indexer returns null and reading
            // ConnectionString throws NullReferenceException before any connection opens.
            string connString = ConfigurationManager.ConnectionStrings[connName].ConnectionString;

            // The connection is not in a using block because it must stay open after this method
            // returns; ownership passes to the returned reader.
            SqlConnection connection = new SqlConnection(connString);
            connection.Open();

            SqlCommand cmdText = connection.CreateCommand();
            cmdText.CommandType = CommandType.Text;
            cmdText.CommandText = sql;
            try
            {
                // CloseConnection closes the connection when the caller closes or disposes the
                // reader, so callers must dispose it to release the connection.
                return cmdText.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                // If the query fails, no reader owns the connection, so it is disposed here before
                // the exception is rethrown unchanged.
                connection.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Builds the insert procedure for one output table. The text fields get fixed varchar
        /// sizes: 255 for journal, book, title and author, and 100 for volume, issue and pages.
        /// </summary>
        public static void CreateProcedureToSaveParserResult(string connName, string outputTableName, 
            string srcKeyField, string pubTimeField, string journalNameField, string bookTitleField,
            string titleField, string authorField, string volumeField, string issueField, string pageField)
        {

            string connString = ConfigurationManager.ConnectionStrings[connName].ConnectionString;

            // Columns go to the procedure builder in this order: the integer source key first,
            // then the eight varchar columns.
            var tableCols = new List<TableColumn>();
            tableCols.Add(new TableColumn()
            {
                ColumnName = srcKeyField,
                DbType = SqlDbType.Int
            });

            // Publication time is kept as varchar of up to 20 characters rather than as a date
            // type.
            tableCols.Add(new TableColumn()
            {
                ColumnName = pubTimeField,
                DbType = SqlDbType.VarChar,
                Size = 20
            });

            tableCols.Add(new TableColumn()
            {
                ColumnName = journalNameField,
                DbType = SqlDbType.VarChar,
                Size = 255
            });

            tableCols.Add(new TableColumn()
            {
                ColumnName = bookTitleField,
                DbType = SqlDbType.VarChar,
                Size = 255
            });

            tableCols.Add(new TableColumn()
            {
                ColumnName = titleField,
                DbType = SqlDbType.VarChar,
                Size = 255
            });

            tableCols.Add(new TableColumn()
            {
                ColumnName = authorField,
                DbType = SqlDbType.VarChar,
                Size = 255
            });

            tableCols.Add(new TableColumn()
            {
                ColumnName = volumeField,
                DbType = SqlDbType.VarChar,
                Size = 100
            });

            tableCols.Add(new TableColumn()
            {
                ColumnName = issueField,
                DbType = SqlDbType.VarChar,
                Size = 100
            });

            tableCols.Add(new TableColumn()
            {
                ColumnName = pageField,
                DbType = SqlDbType.VarChar,
                Size = 100
            });

            // The insert statement text targets the dbo schema of outputTableName and is handed,
            // with the procedure name and connection string, to DbUtil.NewStoredProc.
            string sql = StoredProcUtil.CreateStoredProcedureStatementForInsert(
                DataProviderType.SqlServer, SaveResultProcedureName, "dbo", outputTableName, tableCols.ToArray());
            DbUtil.NewStoredProc(connString, SaveResultProcedureName, sql);
        }

        public static void SaveParserResult(string connName,
            string srcKeyField, int srcKey,
            string pubTimeField, string pubTime,
            string journalNameField, string journalName,
            string bookTitleField, string bookTitleOrMeetingName,
            string titleField, string title,
            string authorField, string authors,
            string volumeField, string volume,
            string issueField, string issue,
            string pageField, string pages)
        {
            string connString = ConfigurationManager.ConnectionStrings[connName].ConnectionString;

            // The using block closes the connection after the single call, whether or not the
            // procedure fails.
            using (SqlConnection connection = new SqlConnection(connString))
            {
                connection.Open();

                SqlCommand cmd = connection.CreateCommand();
                // SQL Server binds stored procedure parameters by name, so each field-name
                // argument must match a parameter of the procedure, and the order of the additions
                // below does not matter.
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = SaveResultProcedureName;

                cmd.Parameters.Clear();
                // The key is always sent as an int and, unlike the text values, is never replaced
                // by NULL.
                cmd.Parameters.AddWithValue(srcKeyField, srcKey);

                // A null string is sent as DBNull.Value because a parameter whose value is null
                // counts as not supplied. For example, a citation with no issue stores NULL in the
                // issue column; the same holds for all eight text values.
                if (pubTime != null)
                    cmd.Parameters.AddWithValue(pubTimeField, pubTime);
                else
                    cmd.Parameters.AddWithValue(pubTimeField, DBNull.Value);

                if (journalName != null)
                    cmd.Parameters.AddWithValue(journalNameField, journalName);
                else
                    cmd.Parameters.AddWithValue(journalNameField, DBNull.Value);

                if (bookTitleOrMeetingName != null)
                    cmd.Parameters.AddWithValue(bookTitleField, bookTitleOrMeetingName);
                else
                    cmd.Parameters.AddWithValue(bookTitleField, DBNull.Value);

                if (title != null)
                    cmd.Parameters.AddWithValue(titleField, title);
                else
                    cmd.Parameters.AddWithValue(titleField, DBNull.Value);

                if (authors != null)
                    cmd.Parameters.AddWithValue(authorField, authors);
                else
                    cmd.Parameters.AddWithValue(authorField, DBNull.Value);

                if (volume != null)
                    cmd.Parameters.AddWithValue(volumeField, volume);
                else
                    cmd.Parameters.AddWithValue(volumeField, DBNull.Value);

                if (issue != null)
                    cmd.Parameters.AddWithValue(issueField, issue);
                else
                    cmd.Parameters.AddWithValue(issueField, DBNull.Value);

                if (pages != null)
                    cmd.Parameters.AddWithValue(pageField, pages);
                else
                    cmd.Parameters.AddWithValue(pageField, DBNull.Value);

                // Nothing is read back, and the affected-row count returned here is ignored.
                cmd.ExecuteNonQuery();
            }
        }
    }
}
