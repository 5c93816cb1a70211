using Dapper;
using Npgsql;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Galletix.Tests
{
    /// <summary>
    /// Makes a fresh test database from schema.sql on the server that DB_CONNECTION names, and the
    /// report folders under the working directory.
    /// </summary>
    public class DatabaseFixture
    {
        public string ConnectionString { get; }

        public DatabaseFixture()
        {
            var server = new NpgsqlConnectionStringBuilder(Environment.GetEnvironmentVariable("DB_CONNECTION")
                ?? "Host=localhost;Username=postgres;Password=postgres;Database=galletix");
            var test = new NpgsqlConnectionStringBuilder(server.ConnectionString) { Database = server.Database + "_test" };
            using (var connection = new NpgsqlConnection(server.ConnectionString))
            {
                connection.Execute($"DROP DATABASE IF EXISTS \"{test.Database}\" WITH (FORCE)");
                connection.Execute($"CREATE DATABASE \"{test.Database}\"");
            }
            using (var connection = new NpgsqlConnection(test.ConnectionString))
            {
                connection.Execute(File.ReadAllText("schema.sql"));
            }
            ConnectionString = test.ConnectionString;
            Directory.CreateDirectory("StaticFiles/ReportCommission");
            Directory.CreateDirectory("StaticFiles/ReportMovementOfCommittees");
        }
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture> { }

    /// <summary>
    /// Each test starts on empty tables (the movement types stay) and inserts the rows it needs.
    /// </summary>
    [Collection("Database")]
    public abstract class DatabaseTest
    {
        protected readonly string ConnectionString;

        protected DatabaseTest(DatabaseFixture fixture)
        {
            ConnectionString = fixture.ConnectionString;
            Execute("TRUNCATE ranges, package, users, network_period, commission_period, store, product RESTART IDENTITY CASCADE");
        }

        protected void Execute(string sql, object param = null)
        {
            using var connection = new NpgsqlConnection(ConnectionString);
            connection.Execute(sql, param);
        }

        protected List<T> Rows<T>(string sql, object param = null)
        {
            using var connection = new NpgsqlConnection(ConnectionString);
            return connection.Query<T>(sql, param).ToList();
        }

        /// <summary>
        /// A wallet movement of period 1: an "Ingreso" of type 2 (shared to the user) or a "Salida" of type 3.
        /// </summary>
        protected void Movement(int userId, string typeOfMovement, double amount, string status = "Realizado", int daysAgo = 0)
        {
            Execute(@"INSERT INTO movement_of_committees (user_id, mapping_type_movement_of_committees_id, type_of_movement, commission_period_id, amount, status, creation_time, creation_user)
                VALUES (@userId, CASE @typeOfMovement WHEN 'Ingreso' THEN 2 ELSE 3 END, @typeOfMovement, 1, @amount, @status, @creationTime, 1)",
                new { userId, typeOfMovement, amount, status, creationTime = DateTime.Now.AddDays(-daysAgo) });
        }

        /// <summary>
        /// Ranges 1 to 8 (RTI rate: the range id in percent), packages 1 to 7, store 1 (10 percent
        /// wholesale commission), periods 1 (active) and 2, and users 1 to count at the top range and
        /// package, each sponsored by the next (user k by user k + 1).
        /// </summary>
        protected void Network(int count)
        {
            Execute(@"INSERT INTO ranges (name, rti_percentage) SELECT 'Rango ' || i, i / 100.0 FROM generate_series(1, 8) i;
                INSERT INTO package (name) SELECT 'Paquete ' || i FROM generate_series(1, 7) i;
                INSERT INTO store (name, commission_percentage) VALUES ('Tienda 1', 0.1);
                INSERT INTO commission_period (name, is_active) VALUES ('Periodo 1', true), ('Periodo 2', false);
                INSERT INTO users (user_name, names, last_names, range_id, package_id)
                    SELECT 'user' || i, 'Nombre ' || i, 'Apellido ' || i, 8, 7 FROM generate_series(1, @count) i;
                UPDATE users SET sponsor_id = user_id + 1 WHERE user_id < @count", new { count });
        }
    }
}
