/*
 * Looks up the id of the period whose is_active flag is true; Dapper's QueryFirstOrDefault returns
 * 0 when no row matches.
 */
using Galletix.Data.Interfaces;

namespace Galletix.Data
{
    public class ComissionPeriodDAL : BaseDAL, IComissionPeriodDAL
    {
        public ComissionPeriodDAL(string connectionString) : base(connectionString) { }

        public int GetCommissionPeriodActive()
        {
            return QueryFirst<int>("SELECT commission_period_id FROM commission_period WHERE is_active");
        }
    }
}
