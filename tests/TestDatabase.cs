using System;
using System.IO;
using MySql.Data.MySqlClient;

namespace TorlaVel.Tests
{
    /// <summary>
    /// A fresh database with a unique name on the server in TORLAVEL_TEST_SERVER, made from the
    /// program's schema (sql/TorlaVel.sql) or, for attendance: true, from the attendance stand-in
    /// (sql/attendance.sql), with the first data (sql/TorlaVel.data.sql) for firstData: true;
    /// dropped on Dispose.
    /// </summary>
    public sealed class TestDatabase : IDisposable
    {
        public static readonly string Server = Environment.GetEnvironmentVariable("TORLAVEL_TEST_SERVER")
            ?? "Server=127.0.0.1;Port=3306;Uid=torlavel;Pwd=torlavel;";

        public string Name { get; } = "tv_" + Guid.NewGuid().ToString("N");
        public string ConnectionString => Server + "Database=" + Name + ";";

        public TestDatabase(bool attendance = false, bool firstData = false)
        {
            string script = Script(attendance ? "attendance.sql" : "TorlaVel.sql");
            if (firstData) script += Script("TorlaVel.data.sql");
            Execute(Server, "CREATE DATABASE " + Name);
            Execute(ConnectionString, script);
        }

        private static string Script(string name) => File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sql", name));

        public void Execute(string sql) => Execute(ConnectionString, sql);

        private static void Execute(string connectionString, string sql)
        {
            using (var conn = new MySqlConnection(connectionString))
            using (var cmd = new MySqlCommand(sql, conn))
            {
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        public void Dispose() => Execute(Server, "DROP DATABASE IF EXISTS " + Name);
    }
}
