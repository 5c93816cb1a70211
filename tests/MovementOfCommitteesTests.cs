/*
 * Exercises the wallet-movement manager against the test database: paging for a user and for an
 * admin, saves by a user and by an admin, an admin edit read back through the detail, sharing
 * between users with its refusals, paying a period's commissions into the wallets, the spreadsheet
 * report, and the movement-type list. Each test starts from Network(2), so users 1 and 2 exist,
 * user 1 is sponsored by user 2, and period 1 is the active one. Results are checked through the
 * manager's return values or by reading movement_of_committees directly.
 */
using Galletix.Data;
using Galletix.Domain;
using Galletix.Entities.Request;
using NPOI.XSSF.UserModel;
using System;
using System.IO;
using Xunit;

namespace Galletix.Tests
{
    public class MovementOfCommitteesTests : DatabaseTest
    {
        private readonly MovementOfCommitteesManager _manager;

        public MovementOfCommitteesTests(DatabaseFixture fixture) : base(fixture)
        {
            _manager = new MovementOfCommitteesManager(new MovementOfCommitteesDAL(ConnectionString), new UserCommissionDAL(ConnectionString), new ComissionPeriodDAL(ConnectionString));
            Network(2);
        }

        /// <summary>
        /// Ordered by id, so rows appear in insertion order, which the exact-array checks rely on.
        /// </summary>
        private (int, string, double, string)[] AllMovements()
        {
            return Rows<(int, string, double, string)>("SELECT user_id, type_of_movement, amount, status FROM movement_of_committees ORDER BY movement_of_committees_id").ToArray();
        }

        [Fact]
        public void GetMovementOfCommitteesForUser_ReturnsTheUsersNewestFirst()
        {
            // User 1 has three movements, so size 2 gives 2 pages; page 1 holds the newest two,
            // the withdrawal of 5 from today and the income of 20 from a day ago. User 2's 99 is
            // left out.
            Movement(1, "Ingreso", 10, daysAgo: 2);
            Movement(1, "Ingreso", 20, daysAgo: 1);
            Movement(1, "Salida", 5);
            Movement(2, "Ingreso", 99);

            var page = _manager.GetMovementOfCommitteesForUser(new RequestMovementOfCommittees { userId = 1, number = 1, size = 2 });

            Assert.Equal(2, page.TotalPages);
            Assert.Equal(new[] { 5.0, 20.0 }, page.MovementOfCommitteesForUsers.ConvertAll(m => m.Amount));
        }

        [Fact]
        public void GetMovementOfCommitteesForAdmin_ReturnsEveryUsersNewestFirst()
        {
            // Across both users the newest-first order is 20, 10, 5, so page 2 of size 2 holds
            // only user 1's withdrawal of 5 from two days ago.
            Movement(1, "Ingreso", 10, daysAgo: 1);
            Movement(2, "Ingreso", 20);
            Movement(1, "Salida", 5, daysAgo: 2);

            var page = _manager.GetMovementOfCommitteesForAdmin(new RequestMovementOfCommitteesForAdmin { number = 2, size = 2 });

            Assert.Equal(2, page.TotalPages);
            Assert.Equal(new[] { ("user1", 5.0) }, page.MovementOfCommitteesForAdmin.ConvertAll(m => (m.UserName, m.Amount)));
        }

        [Fact]
        public void SaveMovementOfCommittees_SavesAPendingWithdrawal()
        {
            // The amount is stored positive; the Salida type and Pendiente status are set by the
            // save, not sent.
            Assert.True(_manager.SaveMovementOfCommittees(new RequestSaveMovementOfCommitteesByUser { userId = 1, concept = "Retiro", receipt = "R-1", fileName = "r1.png", amount = 40 }));

            Assert.Equal(new[] { (1, "Salida", 40.0, "Pendiente") }, AllMovements());
        }

        [Fact]
        public void SaveMovementOfCommitteesForAdmin_SavesAnIncome()
        {
            // Type 1 becomes an Ingreso marked Realizado, though neither value is sent.
            Assert.True(_manager.SaveMovementOfCommitteesForAdmin(new RequestSaveMovementOfCommitteesByAdmin { userId = 2, mappingTypeMovementOfCommitteesId = 1, commissionPeriodId = 1, concept = "Ajuste", amount = 15 }));

            Assert.Equal(new[] { (2, "Ingreso", 15.0, "Realizado") }, AllMovements());
        }

        [Fact]
        public void UpdateMovementOfCommitteesForAdmin_WritesTheMembers_ShownByGetDetailMovementOfCommittees()
        {
            Movement(1, "Salida", 40, "Pendiente");

            Assert.True(_manager.UpdateMovementOfCommitteesForAdmin(new RequestUpdateMovementOfCommitteesByAdmin
            {
                movementOfCommitteesId = 1, userId = 1, mappingTypeMovementOfCommitteesId = 3, commissionPeriodId = 1,
                concept = "Retiro", amount = 35, status = "Realizado", fileName = "r1.png", observation = "Pagado"
            }));
            // The detail reads back the edited values together with the user's name.
            var detail = _manager.GetDetailMovementOfCommittees(new RequestMovementOfCommitteesId { movementOfCommitteesId = 1 });

            Assert.Equal(("user1", 35.0, "Realizado", "Pagado", "r1.png"), (detail.UserName, detail.Amount, detail.Status, detail.Observation, detail.FileName));
        }

        [Fact]
        public void ShareMovementOfCommittees_MovesTheAmountInTheActivePeriod()
        {
            // Balance 100; after sharing 40, the per-user sum gives 100 - 40 = 60 for the giver
            // and 40 for the receiver.
            Movement(1, "Ingreso", 100);

            var response = _manager.ShareMovementOfCommittees(new RequestShareMovementOfCommitteesByUser { userId = 1, userName = "user1", receivingUserId = 2, receivingUserName = "user2", amount = 40 });

            Assert.True(response.isSuccess);
            Assert.Equal(new[] { (1, 60.0), (2, 40.0) }, Rows<(int, double)>(
                "SELECT user_id, SUM(CASE type_of_movement WHEN 'Ingreso' THEN amount ELSE -amount END) FROM movement_of_committees GROUP BY user_id ORDER BY user_id"));
            // The receiver's income is type 2 in period 1, the active period from Network.
            Assert.Equal(new[] { (2, 1) }, Rows<(int, int)>("SELECT mapping_type_movement_of_committees_id, commission_period_id FROM movement_of_committees WHERE user_id = 2"));
        }

        [Fact]
        public void ShareMovementOfCommittees_RefusesZeroAndMoreThanTheBalance_CountingPendingWithdrawals_AndSavesNothingWithNoActivePeriod()
        {
            Movement(1, "Ingreso", 100);
            // A pending withdrawal counts against the balance: 100 - 80 leaves 20, so sharing 30
            // is refused while 10 would fit.
            Movement(1, "Salida", 80, "Pendiente");
            var before = AllMovements();

            var zero = _manager.ShareMovementOfCommittees(new RequestShareMovementOfCommitteesByUser { userId = 1, receivingUserId = 2, amount = 0 });
            var tooMuch = _manager.ShareMovementOfCommittees(new RequestShareMovementOfCommitteesByUser { userId = 1, receivingUserId = 2, amount = 30 });
            // With no active period the receiver's income can't be saved, so the giver's withdrawal goes too.
            Execute("UPDATE commission_period SET is_active = false");
            var noPeriod = _manager.ShareMovementOfCommittees(new RequestShareMovementOfCommitteesByUser { userId = 1, receivingUserId = 2, amount = 10 });

            Assert.Equal((false, "El monto ingresado debe ser mayor a cero"), (zero.isSuccess, zero.message));
            Assert.Equal((false, "El monto ingresado es mayor a su comisión actual"), (tooMuch.isSuccess, tooMuch.message));
            Assert.Equal((false, "Ocurrió un error, intentelo de nuevo porfavor!"), (noPeriod.isSuccess, noPeriod.message));
            // None of the three refusals leaves a row behind.
            Assert.Equal(before, AllMovements());
        }

        [Fact]
        public void InsertComissionTobeReceived_PaysThePeriodsCommissionsOnce()
        {
            // User 2's commission is 0, and the earlier income of 7 must stay the only row for
            // that user.
            Execute("INSERT INTO commission (commission_period_id, user_id, patron_bonus) VALUES (1, 1, 50), (1, 2, 0)");
            Movement(2, "Ingreso", 7);
            var period1 = new RequestCommissionPeriodId { CommissionPeriodId = 1 };

            Assert.True(_manager.InsertComissionTobeReceived(period1));
            // The second call adds nothing, and user 2 gets no row for a zero commission; only
            // user 1's 50 is appended.
            Assert.True(_manager.InsertComissionTobeReceived(period1));

            Assert.Equal(new[] { (2, "Ingreso", 7.0, "Realizado"), (1, "Ingreso", 50.0, "Realizado") }, AllMovements());
        }

        [Fact]
        public void GetMovementOfCommitteesForReport_WritesTheDaysMovementsWithTheBalance()
        {
            Movement(1, "Ingreso", 100, daysAgo: 3);
            Movement(1, "Salida", 30);

            // Only today's withdrawal falls in the range; the earlier income of 100 still counts
            // toward the balance column.
            var fileName = _manager.GetMovementOfCommitteesForReport(new RequestMovementOfCommitteesForReport { startDate = DateTime.Today, endDate = DateTime.Today });

            using var file = File.OpenRead(Path.Combine("StaticFiles/ReportMovementOfCommittees", fileName));
            var sheet = new XSSFWorkbook(file).GetSheetAt(0);
            // LastRowNum 1 means a header row plus one data row; the header has 11 cells, ending
            // in Fecha.
            Assert.Equal((1, 11, "Fecha"), (sheet.LastRowNum, (int)sheet.GetRow(0).LastCellNum, sheet.GetRow(0).GetCell(10).StringCellValue));
            // Cells 0, 2, 3, 6 and 7 are the user name, period, type, amount and balance: 100 - 30
            // = 70.
            Assert.Equal(("user1", "Periodo 1", "Salida", 30.0, 70.0), (sheet.GetRow(1).GetCell(0).StringCellValue, sheet.GetRow(1).GetCell(2).StringCellValue,
                sheet.GetRow(1).GetCell(3).StringCellValue, sheet.GetRow(1).GetCell(6).NumericCellValue, sheet.GetRow(1).GetCell(7).NumericCellValue));
        }

        [Fact]
        public void GetListTypeProcessMovementOfCommittees_ReturnsTheMovementTypes()
        {
            // No test inserts these; ids 1, 2, 3 and 5 come from the schema, and there is no type
            // 4.
            Assert.Equal(new[] { 1, 2, 3, 5 }, _manager.GetListTypeProcessMovementOfCommittees().ConvertAll(t => t.TypeMovementOfCommitteesId));
        }
    }
}
