using System;
using System.Configuration;
using System.Data;
using System.Linq;
using MySqlConnector;

namespace MeltaRix
{
    // The program's SQL database on MariaDB. The connection string named after the server (App.config) says where it is and who signs in.
    public class mSQL
    {
        private readonly string ConnectionString;

        public mSQL(string server, string database)
        {
            ConnectionString = new MySqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings[server].ConnectionString) { Database = database }.ConnectionString;
        }

        // The rows where each named column equals its value; null where the database can't be read.
        public DataTable GetDataTable(string table, string orderBy, string direction, string column1, string value1, string column2, string value2, string column3, string value3, string column4, string value4)
        {
            try
            {
                MySqlCommand command = Command("SELECT * FROM " + table, column1, value1, column2, value2, column3, value3, column4, value4);
                if (orderBy != "")
                    command.CommandText += " ORDER BY " + orderBy + " " + direction;
                DataTable dataTable = new DataTable();
                using (command.Connection)
                    new MySqlDataAdapter(command).Fill(dataTable);
                return dataTable;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public object GetValue(string table, string column, string whereColumn, string whereValue)
        {
            return Scalar(Command("SELECT " + column + " FROM " + table, whereColumn, whereValue));
        }

        public object GetLikeValue(string table, string column, string likeColumn, string text)
        {
            MySqlCommand command = Command("SELECT " + column + " FROM " + table + " WHERE " + likeColumn + " LIKE @like");
            command.Parameters.AddWithValue("@like", "%" + text + "%");
            return Scalar(command);
        }

        public void UpdateValue(string table, string column, string value, string whereColumn1, string whereValue1, string whereColumn2, string whereValue2, string whereColumn3, string whereValue3)
        {
            MySqlCommand command = Command("UPDATE " + table + " SET " + column + " = @value", whereColumn1, whereValue1, whereColumn2, whereValue2, whereColumn3, whereValue3);
            command.Parameters.AddWithValue("@value", value);
            using (command.Connection)
                command.ExecuteNonQuery();
        }

        // One row, its values in the table's column order.
        public void InsertData(object[] values, string table)
        {
            MySqlCommand command = Command("INSERT INTO " + table + " VALUES (" + string.Join(", ", values.Select((value, index) => "@value" + index)) + ")");
            for (int index = 0; index < values.Length; index++)
                command.Parameters.AddWithValue("@value" + index, values[index]);
            using (command.Connection)
                command.ExecuteNonQuery();
        }

        // The first row's first column; DBNull where no row matches.
        private static object Scalar(MySqlCommand command)
        {
            using (command.Connection)
                return command.ExecuteScalar() ?? DBNull.Value;
        }

        // A command on an open connection, with " WHERE column = value AND ..." for each pair whose column is not empty.
        private MySqlCommand Command(string sql, params string[] pairs)
        {
            MySqlConnection connection = new MySqlConnection(ConnectionString);
            connection.Open();
            MySqlCommand command = new MySqlCommand(sql, connection);
            for (int index = 0; index < pairs.Length; index += 2)
            {
                if (pairs[index] == "")
                    continue;
                command.CommandText += (command.Parameters.Count == 0 ? " WHERE " : " AND ") + pairs[index] + " = @where" + index;
                command.Parameters.AddWithValue("@where" + index, pairs[index + 1]);
            }
            return command;
        }
    }
}
