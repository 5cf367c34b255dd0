// Stand-in for SQL Server, which these machines can't run: the System.Data.SqlClient members that the
// project calls, storing the data in SQLite. The database that the connection string's Initial Catalog
// names is the file <name>.db in the working directory; dbo is its one schema. A stored procedure is
// kept as its name and body in the table StoredProcedures of that file, and a call runs the body.

using System;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
    public class SqlConnection : SqliteConnection
    {
        public SqlConnection(string connectionString)
            : base("Data Source=" + new DbConnectionStringBuilder { ConnectionString = connectionString }["Initial Catalog"] + ".db")
        {
        }

        public override void Open()
        {
            base.Open();
            new SqliteCommand("PRAGMA journal_mode = WAL; CREATE TABLE IF NOT EXISTS StoredProcedures "
                + "(Name TEXT PRIMARY KEY COLLATE NOCASE, Body TEXT NOT NULL)", this).ExecuteNonQuery();
        }

        public new SqlCommand CreateCommand()
        {
            return new SqlCommand { Connection = this };
        }
    }

    public class SqlCommand : SqliteCommand
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        public new CommandType CommandType { get; set; } = CommandType.Text;

        public override SqliteDataReader ExecuteReader(CommandBehavior behavior)
        {
            string text = Regex.Replace(CommandText, @"\[dbo\]\.|\bdbo\.", "", RegexOptions.IgnoreCase);
            Match create = Regex.Match(text, @"^\s*CREATE\s+PROCEDURE\s+\[?(\w+)\]?.*?\bAS\b(.*)$", Options);
            Match drop = Regex.Match(text, @"^\s*DROP\s+PROCEDURE\s+IF\s+EXISTS\s+\[?(\w+)\]?\s*;?\s*$", Options);
            var run = new SqliteCommand(text, Connection);

            if (create.Success || drop.Success)
            {
                run.CommandText = create.Success
                    ? "INSERT INTO StoredProcedures (Name, Body) VALUES (@name, @body)"
                    : "DELETE FROM StoredProcedures WHERE Name = @name";
                run.Parameters.AddWithValue("name", (create.Success ? create : drop).Groups[1].Value);
                run.Parameters.AddWithValue("body", create.Groups[2].Value);
                return run.ExecuteReader(behavior);
            }

            if (CommandType == CommandType.StoredProcedure)
            {
                var find = new SqliteCommand("SELECT Body FROM StoredProcedures WHERE Name = @name", Connection);
                find.Parameters.AddWithValue("name", text.Trim().Trim('[', ']'));
                run.CommandText = find.ExecuteScalar() as string
                    ?? throw new InvalidOperationException("Could not find stored procedure '" + CommandText + "'.");
            }

            foreach (SqliteParameter parameter in Parameters)
                run.Parameters.AddWithValue(parameter.ParameterName, parameter.Value);
            return run.ExecuteReader(behavior);
        }
    }
}
