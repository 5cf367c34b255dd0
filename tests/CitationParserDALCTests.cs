/*
 * Tests CitationParserDALC and StoredProcUtil on the database of the Citations connection string.
 * Run executes raw SQL on a fresh connection, and ReadRows gathers query rows through
 * GetCitationText. CreateOutputTableAndProcedure drops and recreates a nine-column output table,
 * then prepares the save procedure for it. Save passes its nine values as column-name and value
 * pairs in a fixed order. The tests share one database and its table names, so each one builds its
 * own tables first.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using Common;
using DAL.ETL;
using Xunit;

public class CitationParserDALCTests
{
    private const string ConnName = "Citations";

    private static void Run(string sql)
    {
        using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings[ConnName].ConnectionString))
        {
            connection.Open();
            SqlCommand cmd = connection.CreateCommand();
            cmd.CommandText = sql;
            cmd.ExecuteNonQuery();
        }
    }

    private static List<object[]> ReadRows(string sql)
    {
        var rows = new List<object[]>();
        using (IDataReader reader = CitationParserDALC.GetCitationText(ConnName, sql))
        {
            while (reader.Read())
            {
                var row = new object[reader.FieldCount];
                // GetValues copies the row's columns in order, and a null column arrives as
                // DBNull.Value, which the null test compares against.
                reader.GetValues(row);
                rows.Add(row);
            }
        }
        return rows;
    }

    private static void CreateOutputTableAndProcedure(string table)
    {
        // Dropping the table first leaves it empty on each call, so rows from an earlier test
        // don't reach the assertions.
        Run("DROP TABLE IF EXISTS " + table + "; CREATE TABLE " + table + " (SrcKey int, PubTime varchar(20), "
            + "Journal varchar(255), BookTitle varchar(255), Title varchar(255), Author varchar(255), "
            + "Volume varchar(100), Issue varchar(100), Pages varchar(100))");
        CitationParserDALC.CreateProcedureToSaveParserResult(ConnName, table,
            "SrcKey", "PubTime", "Journal", "BookTitle", "Title", "Author", "Volume", "Issue", "Pages");
    }

    private static void Save(int srcKey, string pubTime, string journal, string book, string title,
        string authors, string volume, string issue, string pages)
    {
        CitationParserDALC.SaveParserResult(ConnName, "SrcKey", srcKey, "PubTime", pubTime, "Journal", journal,
            "BookTitle", book, "Title", title, "Author", authors, "Volume", volume, "Issue", issue, "Pages", pages);
    }

    [Fact]
    public void GetCitationTextReturnsTheRowsOfTheQuery()
    {
        Run("DROP TABLE IF EXISTS Citation; CREATE TABLE Citation (Id int, Text varchar(1000)); "
            + "INSERT INTO Citation VALUES (1, 'Smith J; 2001'), (2, 'Lee K; 2003')");

        var rows = ReadRows("SELECT Id, Text FROM Citation ORDER BY Id");

        // The Id values are asserted as long (1L, 2L), the type the reader yields for this int
        // column.
        Assert.Equal(new[] { new object[] { 1L, "Smith J; 2001" }, new object[] { 2L, "Lee K; 2003" } }, rows);
    }

    [Fact]
    public void CreateProcedureReplacesTheEarlierOneAndInsertsIntoTheNamedTable()
    {
        CreateOutputTableAndProcedure("EarlierOutput");
        // This call comes last, so the following Save is expected to insert into LaterOutput and
        // leave EarlierOutput empty.
        CreateOutputTableAndProcedure("LaterOutput");

        Save(5, "1999", "Cell", null, "Title", "Ng A", "2", "1", "7-9");

        Assert.Empty(ReadRows("SELECT * FROM EarlierOutput"));
        Assert.Single(ReadRows("SELECT * FROM LaterOutput"));
    }

    [Fact]
    public void SaveParserResultStoresEachPieceAndNullAsNull()
    {
        CreateOutputTableAndProcedure("ParsedCitation");

        Save(1, "2001", "Nature", "Book", "Title", "Smith J", "12", "3", "45-67");
        Save(2, null, null, null, null, null, null, null, null);

        var rows = ReadRows("SELECT * FROM ParsedCitation ORDER BY SrcKey");
        Assert.Equal(new object[] { 1L, "2001", "Nature", "Book", "Title", "Smith J", "12", "3", "45-67" }, rows[0]);
        // The range rows[1][1..] skips SrcKey 2 and requires each of the other eight columns to be
        // DBNull.Value.
        Assert.All(rows[1][1..], value => Assert.Equal(DBNull.Value, value));
    }

    [Fact]
    public void InsertStatementDeclaresEachColumnWithItsTypeAndSize()
    {
        string sql = StoredProcUtil.CreateStoredProcedureStatementForInsert(DataProviderType.SqlServer, "Ins", "dbo", "Out",
            new[]
            {
                new TableColumn { ColumnName = "Key", DbType = SqlDbType.Int },
                new TableColumn { ColumnName = "Name", DbType = SqlDbType.VarChar, Size = 255 }
            });

        // Key has Size 0, so it gets no brackets (@Key int), while Name with Size 255 becomes
        // @Name varchar(255); type names are lowercased.
        Assert.Equal("CREATE PROCEDURE [dbo].[Ins]\n    @Key int,\n    @Name varchar(255)\nAS\n"
            + "    INSERT INTO [dbo].[Out] ([Key], [Name])\n    VALUES (@Key, @Name)", sql);
    }
}
