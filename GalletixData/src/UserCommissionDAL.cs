/*
 * Keeps one commission row per user and period and reads it back for users, admins and reports.
 * Column lists for the patron bonus, with seven levels, and the retirement bonus, with ten, are
 * built once in static fields and shared by the clean, add and detail queries, so the SQL follows
 * the names they produce. A recalculation zeroes a bonus with its Clean method, then calls the
 * matching Update, which adds to the row, once for each amount. The wallet balance comes from
 * movement_of_committees through SignedAmount, which the movement report also uses.
 */
using Galletix.Data.Interfaces;
using Galletix.Entities;
using Galletix.Entities.Request;
using System.Collections.Generic;
using System.Linq;

namespace Galletix.Data
{
    public class UserCommissionDAL : BaseDAL, IUserCommissionDAL
    {
        /// <summary>
        /// A wallet movement's amount with its sign: what comes in adds to the balance, what goes out
        /// takes from it.
        /// </summary>
        internal const string SignedAmount = "CASE m.type_of_movement WHEN 'Ingreso' THEN m.amount WHEN 'Salida' THEN -m.amount ELSE 0 END";

        /// <summary>
        /// Both joins are inner, so a commission row whose period or user is missing drops out of
        /// every read built on this; the trailing space lets WHERE or ORDER BY follow.
        /// </summary>
        private const string FromCommission = @" FROM commission c
            JOIN commission_period cp ON cp.commission_period_id = c.commission_period_id
            JOIN users u ON u.user_id = c.user_id ";

        /// <summary>
        /// With underscores dropped and case ignored, rti_bonus fills RTIBonus and last_names fills
        /// LastNames.
        /// </summary>
        private const string SelectCommission = "SELECT c.*, cp.name AS period_name, u.user_name, u.names, u.last_names" + FromCommission;

        /// <summary>
        /// Static initializers run in the order written, so these arrays exist before AddBonus
        /// reads them below; moving the two AddBonus fields above them would pass null and fail the
        /// class's initialization.
        /// </summary>
        private static readonly string[] PatronColumns = BonusColumns("patron", 7);
        private static readonly string[] RetirementColumns = BonusColumns("retirement", 10);
        private static readonly string AddPatronBonus = AddBonus(PatronColumns, "@PatronBonus");
        private static readonly string AddRetirementBonus = AddBonus(RetirementColumns, "@RetirementBonus");

        public UserCommissionDAL(string connectionString) : base(connectionString) { }

        /// <summary>
        /// The bonus column and its level columns, such as patron_bonus, patron_level1 … patron_level7.
        /// </summary>
        private static string[] BonusColumns(string bonus, int levels)
        {
            // Range gives the level names and Prepend puts the bonus column first, so there are
            // levels + 1 entries and index 0 is always the bonus column, which AddBonus and
            // GetLevels rely on.
            return Enumerable.Range(1, levels).Select(level => $"{bonus}_level{level}").Prepend($"{bonus}_bonus").ToArray();
        }

        /// <summary>
        /// Adds a bonus and its levels to a user's row of the period, creating the row when it is
        /// missing. One statement, as several threads add to the same row at once.
        /// </summary>
        private static string AddBonus(string[] columns, string bonusParameter)
        {
            // Index 0 takes the bonus parameter and index i takes @Level i, so patron_level3 at
            // index 3 binds @Level3, read from the Level3 property the update classes inherit.
            var values = columns.Select((column, i) => i == 0 ? bonusParameter : "@Level" + i);
            // ON CONFLICT needs a unique key on (commission_period_id, user_id); on a hit each
            // column becomes the stored value plus the new one, so level amounts of 2.0 and then
            // 3.5 for the same user leave 5.5.
            return $@"INSERT INTO commission (commission_period_id, user_id, {string.Join(", ", columns)})
                VALUES (@CommissionPeriodId, @UserId, {string.Join(", ", values)})
                ON CONFLICT (commission_period_id, user_id) DO UPDATE SET "
                + string.Join(", ", columns.Select(column => $"{column} = commission.{column} + EXCLUDED.{column}"));
        }

        private void CleanBonus(string[] columns, int commissionPeriodId)
        {
            // Sets the listed columns to 0 on every row of the period and deletes nothing;
            // total_commission, extra_bonus and the other columns keep their values.
            Execute($"UPDATE commission SET {string.Join(", ", columns.Select(column => column + " = 0"))} WHERE commission_period_id = @commissionPeriodId", new { commissionPeriodId });
        }

        private T GetLevels<T>(string[] columns, int commissionId)
        {
            // Skips the bonus column and aliases the rest as level1, level2 and so on, so
            // retirement_level10 AS level10 fills Level10; an unknown commission id gives null.
            return QueryFirst<T>($"SELECT {string.Join(", ", columns.Skip(1).Select((column, i) => $"{column} AS level{i + 1}"))} FROM commission WHERE commission_id = @commissionId", new { commissionId });
        }

        /// <summary>
        /// The sponsors above the user, nearest first (entry 0 is the user's own sponsor), at most as
        /// many as the manager's level table has.
        /// </summary>
        private List<T> GetUpline<T>(int userId, int levels)
        {
            // The anchor is the user's direct sponsor at depth 1, and each round steps to that
            // row's sponsor until depth reaches levels or a sponsor is null or missing. With
            // levels 7 and four sponsors above the user it returns four rows, depths 1 to 4; the
            // cap also ends the walk if the chain loops. Dapper ignores the depth column, which no
            // member takes.
            return Query<T>(@"WITH RECURSIVE upline AS (
                    SELECT s.*, 1 AS depth FROM users u JOIN users s ON s.user_id = u.sponsor_id WHERE u.user_id = @userId
                    UNION ALL
                    SELECT s.*, upline.depth + 1 FROM upline JOIN users s ON s.user_id = upline.sponsor_id WHERE upline.depth < @levels)
                SELECT * FROM upline ORDER BY depth", new { userId, levels });
        }

        public CommissionByUser GetCommissionByUser(int userId, int commissionPeriodId)
        {
            // The user's row for one period; null when the user has none for it.
            return QueryFirst<CommissionByUser>(SelectCommission + "WHERE c.user_id = @userId AND c.commission_period_id = @commissionPeriodId", new { userId, commissionPeriodId });
        }

        public List<HistoricalCommission> GetHistoricalCommissionByUser(int userId)
        {
            // Every period of the user, highest period id first.
            return Query<HistoricalCommission>(SelectCommission + "WHERE c.user_id = @userId ORDER BY c.commission_period_id DESC", new { userId });
        }

        public DetailPatronBonus GetDetailPatronBonus(int commissionId)
        {
            return GetLevels<DetailPatronBonus>(PatronColumns, commissionId);
        }

        public DetailRetirementBonus GetDetailRetirementBonusByUser(int commissionId)
        {
            return GetLevels<DetailRetirementBonus>(RetirementColumns, commissionId);
        }

        public double GetCommissionToBeCollected(int userId)
        {
            // Adds up every movement of the user with its sign, and COALESCE turns no movements
            // into 0; Ingreso 200 and Salida 50 give 150.
            return QueryFirst<double>($"SELECT COALESCE(SUM({SignedAmount}), 0) FROM movement_of_committees m WHERE m.user_id = @userId", new { userId });
        }

        public void CleanPatronBonusByPeriod(int commissionPeriodId)
        {
            CleanBonus(PatronColumns, commissionPeriodId);
        }

        public void CleanRetirementBonusByPeriod(int commissionPeriodId)
        {
            CleanBonus(RetirementColumns, commissionPeriodId);
        }

        public void CleanRTIBonusByPeriod(int commissionPeriodId)
        {
            // rti_bonus is a single column, so it is passed as a one-entry list.
            CleanBonus(new[] { "rti_bonus" }, commissionPeriodId);
        }

        public List<UserNetworkForPatronBonus> GetUserNetworkForPatronBonus(int userId, int commissionPeriodId)
        {
            // Walks up at most seven sponsors, one for each patron level.
            return GetUpline<UserNetworkForPatronBonus>(userId, 7);
        }

        public List<UserNetworkForRetirementBonus> GetUserNetworkForRetirementBonus(int userId, int commissionPeriodId)
        {
            // Walks up at most nine sponsors.
            return GetUpline<UserNetworkForRetirementBonus>(userId, 9);
        }

        public void UpdatePatronBonusByPeriod(DataForUpdatePatronBonus data)
        {
            // Adds one set of amounts to the user's row of the period; AddBonus shows how the
            // levels bind.
            Execute(AddPatronBonus, data);
        }

        public void UpdateRetirementBonusByPeriod(DataForUpdateRetirementBonus data)
        {
            Execute(AddRetirementBonus, data);
        }

        public void UpdateRTIBonusByPeriod(int commissionPeriodId)
        {
            // Sets rather than adds: rti_bonus becomes the row's vg times the rti_percentage of
            // the user's current range, so vg 1000 at 0.1 gives 100. Rows whose user has no
            // matching range are left unchanged.
            Execute(@"UPDATE commission c SET rti_bonus = c.vg * r.rti_percentage
                FROM users u JOIN ranges r ON r.range_id = u.range_id
                WHERE u.user_id = c.user_id AND c.commission_period_id = @commissionPeriodId", new { commissionPeriodId });
        }

        public int CountCommissionForAdmin(RequestUserCommissionForAdmin request)
        {
            // Counts all commission rows of every period.
            return QueryFirst<int>("SELECT COUNT(*) FROM commission");
        }

        public List<UserCommissionForAdmin> GetCommissionForAdmin(RequestUserCommissionForAdmin request)
        {
            // One page of every period's commissions ordered by id, with number and size taken
            // from the request.
            return Query<UserCommissionForAdmin>(SelectCommission + "ORDER BY c.commission_id" + Page, request);
        }

        public List<UsersWithCommission> GetUsersWithComission(int commissionPeriodId)
        {
            // The period's users with a positive total; the alias amount_commission fills
            // AmountCommission.
            return Query<UsersWithCommission>("SELECT c.user_id, cp.name AS period_name, c.total_commission AS amount_commission" + FromCommission
                + "WHERE c.commission_period_id = @commissionPeriodId AND c.total_commission > 0", new { commissionPeriodId });
        }

        public List<ReportNetworkWithCommission> GetReportNetworkWithCommission(int commissionPeriodId)
        {
            // Every row of the period, zero totals included, ordered by user name.
            return Query<ReportNetworkWithCommission>(SelectCommission + "WHERE c.commission_period_id = @commissionPeriodId ORDER BY u.user_name", new { commissionPeriodId });
        }

        public List<ReportGeneralCommission> GetReportGeneralCommission(int commissionPeriodId)
        {
            // Like the network report, but only rows with a positive total.
            return Query<ReportGeneralCommission>(SelectCommission + "WHERE c.commission_period_id = @commissionPeriodId AND c.total_commission > 0 ORDER BY u.user_name", new { commissionPeriodId });
        }

        public DetailCommissionByCommissionId GetDetailCommissionByCommissionId(RequestCommissionId request)
        {
            // One commission with its period and user names; null when the id does not exist.
            return QueryFirst<DetailCommissionByCommissionId>(SelectCommission + "WHERE c.commission_id = @CommissionId", request);
        }

        public void UpdateCommissionUserByCommissionId(RequestUpdateCommissionByCommissionId request)
        {
            // Only extra_bonus changes; every other column of the row keeps its value.
            Execute("UPDATE commission SET extra_bonus = @ExtraBonus WHERE commission_id = @CommissionId", request);
        }
    }
}
