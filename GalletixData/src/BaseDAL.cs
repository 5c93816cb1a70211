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
        /// <summary>
        /// A page of a paged list: number is the page, from 1, and size the rows a page.
        /// </summary>
        protected const string Page = " LIMIT @size OFFSET (@number - 1) * @size";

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
