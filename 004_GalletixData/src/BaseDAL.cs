using Dapper;
using Npgsql;
using System.Collections.Generic;
using System.Linq;

namespace Galletix.Data
{
    /// <summary>
    /// Keeps the connection string of a data class; each call opens a connection of its own, as the
    /// managers call the data classes from several threads at once.
    /// </summary>
    public abstract class BaseDAL
    {
        private readonly string _connectionString;

        static BaseDAL()
        {
            // snake_case columns fill PascalCase members.
            DefaultTypeMap.MatchNamesWithUnderscores = true;
        }

        protected BaseDAL(string connectionString)
        {
            _connectionString = connectionString;
        }

        protected List<T> Query<T>(string sql, object param = null)
        {
            using var connection = new NpgsqlConnection(_connectionString);
            return connection.Query<T>(sql, param).ToList();
        }

        protected T QueryFirst<T>(string sql, object param = null)
        {
            using var connection = new NpgsqlConnection(_connectionString);
            return connection.QueryFirstOrDefault<T>(sql, param);
        }

        protected void Execute(string sql, object param = null)
        {
            using var connection = new NpgsqlConnection(_connectionString);
            connection.Execute(sql, param);
        }
    }
}
