using Dapper;
using Npgsql;
using System;
using System.IO;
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

        protected T Scalar<T>(string sql, object param = null)
        {
            using var connection = new NpgsqlConnection(ConnectionString);
            return connection.ExecuteScalar<T>(sql, param);
        }
    }
}
