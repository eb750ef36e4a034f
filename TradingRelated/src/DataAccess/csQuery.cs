using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;

using Npgsql;

namespace DataAccess
{
    /// <summary>
    /// The databases the libraries read and write. Each one's connection comes from the database
    /// settings file (csGlobalDataAccess).
    /// </summary>
    public enum Database
    {
        Center,
        Iqfeed,
        MsSQL,
        PersonalFutures
    }

    /// <summary>
    /// Runs SQL on the PostgreSQL databases. Failures give null or false, never an exception.
    /// </summary>
    public class csQuery
    {
        // A stored-procedure call in the T-SQL form "exec Name args" is handed on as
        // PostgreSQL's "CALL Name(args)".
        private static readonly Regex execStatement = new Regex(@"^\s*exec\s+(\w+)\s*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public DataSet GenericQuery(string sql)
        {
            return GenericQuery(sql, Database.Center);
        }

        public DataSet GenericQuery(string sql, Database db)
        {
            try
            {
                using(NpgsqlConnection connection = new NpgsqlConnection(csGlobalDataAccess.ConnectionString(db)))
                {
                    NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(ToPostgreSQL(sql), connection);
                    DataSet ds = new DataSet();

                    adapter.Fill(ds);

                    return ds;
                }
            }
            catch
            {
                return null;
            }
        }

        public bool GenericNonQuery_Bool(string sql, Database db)
        {
            try
            {
                using(NpgsqlConnection connection = new NpgsqlConnection(csGlobalDataAccess.ConnectionString(db)))
                {
                    connection.Open();

                    using(NpgsqlCommand command = new NpgsqlCommand(ToPostgreSQL(sql), connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        private static string ToPostgreSQL(string sql)
        {
            Match exec = execStatement.Match(sql);

            if(exec.Success == false)
            {
                return sql;
            }

            return "CALL " + exec.Groups[1].Value + "(" + exec.Groups[2].Value + ")";
        }
    }

    /// <summary>
    /// Connection settings of each database, read from DatabaseSettings.txt under the settings
    /// folder: one "Database,connection string" line per Database value.
    /// </summary>
    public static class csGlobalDataAccess
    {
        private static Dictionary<Database, string> connectionStrings = new Dictionary<Database, string>();

        // When not set, the file is looked up under the settings folder in force at load time.
        public static string databaseSettingsFilePath = null;

        public static void LoadDatabaseSettings()
        {
            Dictionary<Database, string> settings = new Dictionary<Database, string>();

            string settingsFilePath = databaseSettingsFilePath ?? TradingRelated.csUtilities.applicationSettingsIniFilesFolderPath + "Database\\DatabaseSettings.txt";

            foreach(string line in csIO.ReadFile(settingsFilePath))
            {
                int comma = line.IndexOf(',');
                Database db;

                if(comma > 0 && Enum.TryParse(line.Substring(0, comma).Trim(), out db) == true)
                {
                    settings[db] = line.Substring(comma + 1).Trim();
                }
            }

            connectionStrings = settings;
        }

        internal static string ConnectionString(Database db)
        {
            if(connectionStrings.Count == 0)
            {
                LoadDatabaseSettings();
            }

            return connectionStrings[db];
        }
    }
}
