/*
 * Reads and writes wallet movements in movement_of_committees. Listings and the detail share one
 * SELECT that joins the owning user and, through a left join, the commission period, so movements
 * with no period still come back with a null period name. Both paged lists sort newest first and
 * end with the base LIMIT/OFFSET clause, so their requests must carry number and size. The report
 * instead works out each user's running balance over all of that user's movements before it
 * filters by date.
 */
using Galletix.Data.Interfaces;
using Galletix.Entities;
using Galletix.Entities.Request;
using System.Collections.Generic;

namespace Galletix.Data
{
    public class MovementOfCommitteesDAL : BaseDAL, IMovementOfCommitteesDAL
    {
        /// <summary>
        /// Users is an inner join, so a movement whose user_id has no users row drops out of every
        /// list built on this; the trailing space lets a WHERE or ORDER BY be appended directly.
        /// </summary>
        private const string FromMovement = @" FROM movement_of_committees m
            JOIN users u ON u.user_id = m.user_id
            LEFT JOIN commission_period cp ON cp.commission_period_id = m.commission_period_id ";

        /// <summary>
        /// The underscore setting in BaseDAL maps user_name, names and period_name onto UserName,
        /// Names and PeriodName of the row classes.
        /// </summary>
        private const string SelectMovement = "SELECT m.*, u.user_name, u.names, cp.name AS period_name" + FromMovement;

        /// <summary>
        /// The id as second key makes the order unique when two movements share a creation_time, so
        /// a row neither repeats nor disappears between pages.
        /// </summary>
        private const string Newest = " ORDER BY m.creation_time DESC, m.movement_of_committees_id DESC";

        public MovementOfCommitteesDAL(string connectionString) : base(connectionString) { }

        /// <summary>
        /// User-side insert: it writes receipt and file fields but no purchase or period, so
        /// commission_period_id is left to its column default.
        /// </summary>
        public void SaveMovementOfCommittees(SaveMovementOfCommitteesForUser movement)
        {
            Execute(@"INSERT INTO movement_of_committees (user_id, mapping_type_movement_of_committees_id, type_of_movement, concept, receipt, file_name,
                    amount, status, observation, creation_time, last_modifier_time, creation_user, last_modifier_user)
                VALUES (@UserId, @MappingTypeMovementOfCommitteesId, @TypeOfMovement, @Concept, @Receipt, @FileName,
                    @Amount, @Status, @Observation, @CreationTime, @LastModifierTime, @CreationUser, @LastModifierUser)", movement);
        }

        /// <summary>
        /// Admin-side insert: it records the purchase and the commission period, which is what lets
        /// CleanMovementOfCommitteesForAdmin find these rows again by period.
        /// </summary>
        public void SaveMovementOfCommitteesForAdmin(SaveMovementOfCommitteesForAdmin movement)
        {
            Execute(@"INSERT INTO movement_of_committees (user_id, type_of_movement, purchase_id, mapping_type_movement_of_committees_id, concept,
                    amount, status, commission_period_id, creation_time, creation_user)
                VALUES (@UserId, @TypeOfMovement, @PurchaseId, @MappingTypeMovementOfCommitteesId, @Concept,
                    @Amount, @Status, @CommissionPeriodId, @CreationTime, @CreationUser)", movement);
        }

        /// <summary>
        /// Total for the user's pager, using the same user filter as the page query below.
        /// </summary>
        public int GetCountMovementOfCommitteesForUser(RequestMovementOfCommittees request)
        {
            return QueryFirst<int>("SELECT COUNT(*) FROM movement_of_committees WHERE user_id = @userId", request);
        }

        public List<MovementOfCommitteesForUser> GetMovementOfCommitteesForUser(RequestMovementOfCommittees request)
        {
            // Example: number 3 and size 10 give LIMIT 10 OFFSET 20, rows 21 to 30 of the user's
            // movements, newest first; number 0 would make the offset negative, which PostgreSQL
            // rejects.
            return Query<MovementOfCommitteesForUser>(SelectMovement + "WHERE m.user_id = @userId" + Newest + Page, request);
        }

        /// <summary>
        /// Counts every movement, the same unfiltered set that the admin list pages through.
        /// </summary>
        public int GetCountMovementOfCommitteesForAdmin(RequestMovementOfCommitteesForAdmin request)
        {
            return QueryFirst<int>("SELECT COUNT(*) FROM movement_of_committees");
        }

        public List<MovementOfCommitteesForAdmin> GetMovementOfCommitteesForAdmin(RequestMovementOfCommitteesForAdmin request)
        {
            // Every user's movements, newest first, one page of them; number and size come from
            // the request.
            return Query<MovementOfCommitteesForAdmin>(SelectMovement + Newest + Page, request);
        }

        /// <summary>
        /// Overwrites every editable field of one movement by id, nullable ones included, so the
        /// caller must send the current values of fields it keeps; type_of_movement and the
        /// creation fields are left as they were.
        /// </summary>
        public void UpdateMovementOfCommitteesForAdmin(UpdateMovementOfCommitteesByAdmin movement)
        {
            Execute(@"UPDATE movement_of_committees SET user_id = @UserId, purchase_id = @PurchaseId,
                    mapping_type_movement_of_committees_id = @MappingTypeMovementOfCommitteesId, commission_period_id = @CommissionPeriodId,
                    concept = @Concept, amount = @Amount, status = @Status, file_name = @FileName, observation = @Observation,
                    last_modifier_time = @LastModifierTime, last_modifier_user = @LastModifierUser
                WHERE movement_of_committees_id = @MovementOfCommitteesId", movement);
        }

        /// <summary>
        /// Takes back the period's commissions paid into the wallets (type 1), so that they can be
        /// paid again without twice the money.
        /// </summary>
        public void CleanMovementOfCommitteesForAdmin(int commissionPeriodId)
        {
            // Rows of other types in the same period, and rows with no period, are kept; for a
            // period that was never paid, nothing is deleted.
            Execute("DELETE FROM movement_of_committees WHERE commission_period_id = @commissionPeriodId AND mapping_type_movement_of_committees_id = 1", new { commissionPeriodId });
        }

        public DetailMovementOfCommittees GetDetailMovementOfCommittees(RequestMovementOfCommitteesId request)
        {
            // One movement with its user and period names; QueryFirstOrDefault gives null when the
            // id does not exist.
            return QueryFirst<DetailMovementOfCommittees>(SelectMovement + "WHERE m.movement_of_committees_id = @movementOfCommitteesId", request);
        }

        /// <summary>
        /// The movements created from startDate to endDate, each with the user's balance after it.
        /// </summary>
        public List<MovementOfCommitteesForReport> GetMovementOfCommitteesForReport(RequestMovementOfCommitteesForReport request)
        {
            // The window sum runs inside the subquery over all of a user's movements, before the
            // date filter, so earlier movements still count in each balance. Example: Ingreso 100,
            // Salida 30, Ingreso 50 give 100, 70 and 120, and a report starting at the third row
            // still shows 120. Ordering by id after time keeps same-instant rows from sharing one
            // peer total under the default frame. The end bound adds a day to endDate and uses <,
            // so the whole end day is included.
            return Query<MovementOfCommitteesForReport>($@"SELECT * FROM (SELECT m.*, u.user_name, u.names, cp.name AS period_name,
                    SUM({UserCommissionDAL.SignedAmount}) OVER (PARTITION BY m.user_id ORDER BY m.creation_time, m.movement_of_committees_id) AS commission_to_be_collected
                    {FromMovement}) r
                WHERE r.creation_time >= CAST(@startDate AS date) AND r.creation_time < CAST(@endDate AS date) + 1
                ORDER BY r.creation_time, r.movement_of_committees_id", request);
        }

        /// <summary>
        /// Id and name of every movement type, ordered by id.
        /// </summary>
        public List<TypeProcessMovementOfCommittees> GetListTypeProcessMovementOfCommittees()
        {
            return Query<TypeProcessMovementOfCommittees>("SELECT type_movement_of_committees_id, name FROM type_movement_of_committees ORDER BY type_movement_of_committees_id");
        }
    }
}
