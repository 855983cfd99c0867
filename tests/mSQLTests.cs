/*
 * Checks mSQL against the ByDate rows that ByDate.Load sets up before each test: sorting, filters
 * made of column and value pairs, and what reads give when nothing matches.
 */
using System;
using System.Data;
using System.Linq;
using MeltaRix;
using Xunit;

public class mSQLTests
{
    private readonly mSQL Database = Module1.mSQL;

    public mSQLTests()
    {
        ByDate.Load();
    }

    [Fact]
    public void GetDataTableFiltersOnEveryPairAndOrders()
    {
        Assert.Equal(new object[] { "e5d4c3b", "e2a1b3c" }, Database.GetDataTable("ByDate", "Date", "ASC", "", "", "", "", "", "", "", "").Rows.Cast<DataRow>().Select(row => row["DoID"]));
        Assert.Equal(new object[] { "e2a1b3c", "e5d4c3b" }, Database.GetDataTable("ByDate", "Date", "DESC", "", "", "", "", "", "", "", "").Rows.Cast<DataRow>().Select(row => row["DoID"]));
        // Empty pairs add no condition, and the Field and R pairs must both hold, so R 500 keeps
        // e5d4c3b and R 100 keeps nothing.
        Assert.Equal("e5d4c3b", Database.GetDataTable("ByDate", "", "ASC", "Field", "Social", "", "", "R", "500", "", "").Rows.Cast<DataRow>().Single()["DoID"]);
        Assert.Empty(Database.GetDataTable("ByDate", "", "ASC", "Field", "Social", "", "", "R", "100", "", "").Rows);
    }

    [Fact]
    public void GetDataTableIsNullWhereTheDatabaseCantBeRead()
    {
        // A database that can't be read gives null, not an exception.
        Assert.Null(new mSQL("sqlhost.example", "No_Such_Database").GetDataTable("ByDate", "Date", "DESC", "", "", "", "", "", "", "", ""));
    }

    [Fact]
    public void GetValueIsDBNullWhereNoRowMatches()
    {
        Assert.Equal(DBNull.Value, Database.GetValue("ByDate", "Anchor", "DoID", "none"));
    }

    [Fact]
    public void InsertedRowIsFoundByLikeAndUpdatedOnItsPairs()
    {
        // DateTime.Now at index 11 fills the Updated column.
        Database.InsertData(new object[] { "e7f6e5d", "Dr. Rosalind Franklin, Physics of DNA", "Physical", 2, DateTime.Today, 2, 250, null, null, null, null, DateTime.Now, null, null }, "ByDate");
        // The episode is found by part of its title.
        Assert.Equal("e7f6e5d", Database.GetLikeValue("ByDate", "DoID", "Episode", "Rosalind Franklin,"));
        // The row's R is 2, so with the second pair R 3 no row matches and Anchor stays DBNull;
        // with R 2 both pairs hold.
        Database.UpdateValue("ByDate", "Anchor", "https://anchor.fm/s/sample/franklin.mp3", "DoID", "e7f6e5d", "R", "3", "", "");
        Assert.Equal(DBNull.Value, Database.GetValue("ByDate", "Anchor", "DoID", "e7f6e5d"));
        Database.UpdateValue("ByDate", "Anchor", "https://anchor.fm/s/sample/franklin.mp3", "DoID", "e7f6e5d", "R", "2", "", "");
        Assert.Equal("https://anchor.fm/s/sample/franklin.mp3", Database.GetValue("ByDate", "Anchor", "DoID", "e7f6e5d"));
    }
}
