using System;
using System.Configuration;
using System.IO;
using MySqlConnector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Loads the rows that the pages in stubs/web belong to (stubs/ByDate-rows.sql), in place of what ByDate held.
static class ByDate
{
    public static void Load()
    {
        using (MySqlConnection connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["sqlhost.example"].ConnectionString))
        {
            connection.Open();
            new MySqlCommand(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ByDate-rows.sql")), connection).ExecuteNonQuery();
        }
    }
}
