/*
 * Runs Citations.sql on the Citations database and prepares saving into ParsedCitation's nine
 * columns. It then splits each Citation row's text on semicolons, turns blank pieces into null,
 * and saves them under the row's Id. Last, it prints every ParsedCitation row in SrcKey order,
 * with columns joined by pipes and nulls shown as NULL.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using DAL.ETL;

const string connName = "Citations";

using (var connection = new SqlConnection(ConfigurationManager.ConnectionStrings[connName].ConnectionString))
{
    connection.Open();
    SqlCommand cmd = connection.CreateCommand();
    cmd.CommandText = File.ReadAllText("Citations.sql");
    cmd.ExecuteNonQuery();
}

CitationParserDALC.CreateProcedureToSaveParserResult(connName, "ParsedCitation",
    "SrcKey", "PubTime", "Journal", "BookTitle", "Title", "Author", "Volume", "Issue", "Pages");

using (IDataReader reader = CitationParserDALC.GetCitationText(connName, "SELECT Id, Text FROM Citation"))
{
    while (reader.Read())
    {
        // authors; year; title; journal; book or meeting; volume; issue; pages
        string[] p = reader.GetString(1).Split(';').Select(s => s.Trim() == "" ? null : s.Trim()).ToArray();
        // The text must hold at least eight pieces, or p[7] throws; for example, 'Smith J; 2001;
        // T; J; ; 4; 1; 5-9' saves Author Smith J, PubTime 2001 and a null BookTitle.
        CitationParserDALC.SaveParserResult(connName, "SrcKey", reader.GetInt32(0), "PubTime", p[1],
            "Journal", p[3], "BookTitle", p[4], "Title", p[2], "Author", p[0],
            "Volume", p[5], "Issue", p[6], "Pages", p[7]);
    }
}

using (IDataReader reader = CitationParserDALC.GetCitationText(connName, "SELECT * FROM ParsedCitation ORDER BY SrcKey"))
{
    while (reader.Read())
        Console.WriteLine(string.Join(" | ", Enumerable.Range(0, reader.FieldCount)
            .Select(i => reader.IsDBNull(i) ? "NULL" : reader.GetValue(i).ToString())));
}
