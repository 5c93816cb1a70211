/*
 * Checks UserCommissionManager against the test database: reading a user's commission,
 * recalculating patron, retirement, RTI and wholesale bonuses, admin paging, Excel reports and the
 * extra bonus update. Each recalculation test runs the method twice and asserts the same rows, so
 * a recalculation replaces earlier results instead of adding to them. Report tests take the file
 * name that the manager returns and open the workbook with NPOI to inspect cells.
 */
using Galletix.Data;
using Galletix.Domain;
using Galletix.Entities.Request;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System.IO;
using Xunit;

namespace Galletix.Tests
{
    public class UserCommissionTests : DatabaseTest
    {
        private readonly UserCommissionManager _manager;
        /// <summary>
        /// Shared request for period 1, the period that every recalculation and report test seeds.
        /// </summary>
        private readonly RequestCommissionPeriodId _period1 = new() { CommissionPeriodId = 1 };

        public UserCommissionTests(DatabaseFixture fixture) : base(fixture)
        {
            _manager = new UserCommissionManager(new UserCommissionDAL(ConnectionString), new PurchaseDAL(ConnectionString), new CommissionWholesaleDAL(ConnectionString));
        }

        /// <summary>
        /// Records a purchase in store 1 for period 1 with a net amount of 100. A null packageId
        /// stores a purchase with no package.
        /// </summary>
        private void Purchase(int userId, int? packageId, double realPoints)
        {
            Execute("INSERT INTO purchase (user_id, store_id, commission_period_id, package_id, net_amount, real_points) VALUES (@userId, 1, 1, @packageId, 100, @realPoints)", new { userId, packageId, realPoints });
        }

        /// <summary>
        /// Report methods return only a file name, resolved here against
        /// StaticFiles/ReportCommission under the working directory. The stream is closed when the
        /// method returns, and the first sheet of the loaded workbook is returned.
        /// </summary>
        private static ISheet ReadReport(string fileName)
        {
            using var file = File.OpenRead(Path.Combine("StaticFiles/ReportCommission", fileName));
            return new XSSFWorkbook(file).GetSheetAt(0);
        }

        [Fact]
        public void GetCommissionByUser_ReturnsRowHistoryLevelsAndBalance()
        {
            Network(2);
            // The level columns repeat the bonus amounts, so the total of 24 + 5 = 29 counts only
            // the bonus columns, not the levels as well.
            Execute(@"INSERT INTO commission (commission_period_id, user_id, patron_bonus, patron_level2, retirement_bonus, retirement_level9) VALUES (1, 1, 24, 24, 5, 5), (2, 1, 10, 0, 0, 0)");
            Movement(1, "Ingreso", 100);
            // The withdrawal is still marked Pendiente but is already deducted: 100 - 30 = 70 can
            // be collected.
            Movement(1, "Salida", 30, "Pendiente");

            var commission = _manager.GetCommissionByUser(new RequestUserCommissionByUser { UserId = 1, CommissionPeriodId = 1 });

            Assert.Equal(("Periodo 1", 29.0), (commission.PeriodName, commission.TotalCommission));
            // History is listed newest period first and includes periods other than the one
            // requested.
            Assert.Equal(new[] { ("Periodo 2", 10.0), ("Periodo 1", 29.0) }, commission.HistoricalCommission.ConvertAll(h => (h.PeriodName, h.TotalCommission)));
            Assert.Equal((0.0, 24.0, 5.0), (commission.DetailPatronBonus.Level1, commission.DetailPatronBonus.Level2, commission.detailRetirementBonus.Level9));
            Assert.Equal(70, commission.CommissionToBeCollected);
        }

        [Fact]
        public void RecalculationPatronBonus_PaysSponsorsByLevel_SameWhenRunTwice()
        {
            Network(3);
            Purchase(1, 7, 200);

            // Purchase user 1 gets no commission row; the sponsors at levels 1 and 2 are paid 150
            // and 24 from the 200 points.
            Assert.True(_manager.RecalculationPatronBonus(_period1));
            Assert.True(_manager.RecalculationPatronBonus(_period1));

            Assert.Equal(new[] { (2, 150.0, 150.0, 0.0), (3, 24.0, 0.0, 24.0) },
                Rows<(int, double, double, double)>("SELECT user_id, patron_bonus, patron_level1, patron_level2 FROM commission ORDER BY user_id"));
        }

        [Fact]
        public void RecalculationRetirementBonus_PaysSponsorsByLevel_SameWhenRunTwice()
        {
            Network(3);
            Purchase(1, null, 100);

            // The retirement bonus on 100 points pays 10 at level 1 and 20 at level 2.
            Assert.True(_manager.RecalculationRetirementBonus(_period1));
            Assert.True(_manager.RecalculationRetirementBonus(_period1));

            Assert.Equal(new[] { (2, 10.0, 10.0, 0.0), (3, 20.0, 0.0, 20.0) },
                Rows<(int, double, double, double)>("SELECT user_id, retirement_bonus, retirement_level1, retirement_level2 FROM commission ORDER BY user_id"));
        }

        [Fact]
        public void Recalculation_DeepNetwork_PaysOnlyTheTableLevels_AndSkipsSponsorsBelowTheMinimum()
        {
            Network(12);
            // User 3 (patron level 2) lacks the package, user 4 (retirement level 3) the range.
            Execute("UPDATE users SET package_id = 3 WHERE user_id = 3; UPDATE users SET range_id = 1 WHERE user_id = 4");
            // Both purchases are recorded so one network can be checked for both bonuses at once.
            Purchase(1, 7, 200);
            Purchase(1, null, 100);

            Assert.True(_manager.RecalculationPatronBonus(_period1));
            Assert.True(_manager.RecalculationRetirementBonus(_period1));

            // Patron payment stops after user 8, and retirement payment after user 10, so users 11
            // and 12 get no row. Users 3 and 4 each get 0 for the bonus whose condition they miss,
            // but are still paid the other.
            Assert.Equal(new[] { (2, 150.0, 10.0), (3, 0.0, 20.0), (4, 24.0, 0.0), (5, 24.0, 20.0), (6, 24.0, 20.0), (7, 24.0, 2.0), (8, 24.0, 1.0), (9, 0.0, 1.0), (10, 0.0, 1.0) },
                Rows<(int, double, double)>("SELECT user_id, patron_bonus, retirement_bonus FROM commission ORDER BY user_id"));
        }

        [Fact]
        public void RecalculationRTIBonus_IsVgTimesTheRangeRate()
        {
            Network(1);
            // The preset rti_bonus of 999 is overwritten with 80, not added to.
            Execute("INSERT INTO commission (commission_period_id, user_id, vg, rti_bonus) VALUES (1, 1, 1000, 999)");

            Assert.True(_manager.RecalculationRTIBonus(_period1));
            Assert.True(_manager.RecalculationRTIBonus(_period1));

            Assert.Equal(new[] { 80.0 }, Rows<double>("SELECT rti_bonus FROM commission"));
        }

        [Fact]
        public void RecalculationCommissionWholesale_SavesEachStoresShareOfThePeriod()
        {
            Network(1);
            // Only period 1's 300 + 200 = 500 counts toward the result of 50; the period 2
            // purchase is left out.
            Execute(@"INSERT INTO purchase (user_id, store_id, commission_period_id, net_amount, real_points)
                VALUES (1, 1, 1, 300, 0), (1, 1, 1, 200, 0), (1, 1, 2, 1000, 0)");

            Assert.True(_manager.RecalculationCommissionWholesale(_period1));
            Assert.True(_manager.RecalculationCommissionWholesale(_period1));

            // A single row after two runs shows that the store's amount is replaced, not
            // duplicated.
            Assert.Equal(new[] { (1, 1, 50.0) }, Rows<(int, int, double)>("SELECT commission_period_id, store_id, amount FROM commission_wholesale"));
        }

        [Fact]
        public void GetUserCommissionForAdmin_ReturnsAPageAndThePageCount()
        {
            Network(3);
            Execute("INSERT INTO commission (commission_period_id, user_id, patron_bonus) VALUES (1, 1, 1), (1, 2, 2), (1, 3, 3)");

            // Three rows with a page size of 2 give 2 pages, and page 2 holds only the third row.
            var page = _manager.GetUserCommissionForAdmin(new RequestUserCommissionForAdmin { number = 2, size = 2 });

            Assert.Equal(2, page.TotalPages);
            Assert.Equal(new[] { ("user3", "Periodo 1", 3.0) }, page.UserCommissionForAdmin.ConvertAll(c => (c.UserName, c.PeriodName, c.TotalCommission)));
        }

        [Fact]
        public void GetReportNetworkWithCommission_WritesEveryRowOfThePeriod()
        {
            Network(2);
            // User 2's row is all zeros but must still appear; the period 2 row must not.
            Execute("INSERT INTO commission (commission_period_id, user_id, pp, patron_bonus) VALUES (1, 1, 40, 10), (1, 2, 0, 0), (2, 1, 0, 5)");

            var sheet = ReadReport(_manager.GetReportNetworkWithCommission(_period1));

            // LastRowNum is zero-based, so 2 means the header plus two data rows.
            Assert.Equal(2, sheet.LastRowNum);
            Assert.Equal(("Periodo", "Comisión Total"), (sheet.GetRow(0).GetCell(0).StringCellValue, sheet.GetRow(0).GetCell(11).StringCellValue));
            Assert.Equal(("user1", 40.0, 10.0), (sheet.GetRow(1).GetCell(1).StringCellValue, sheet.GetRow(1).GetCell(4).NumericCellValue, sheet.GetRow(1).GetCell(11).NumericCellValue));
        }

        [Fact]
        public void GetReportGeneralCommission_WritesTheRowsWithCommission()
        {
            Network(2);
            // User 1's row has no commission and is left out of this report, unlike the network
            // report.
            Execute("INSERT INTO commission (commission_period_id, user_id, patron_bonus, extra_bonus) VALUES (1, 1, 0, 0), (1, 2, 10, 5)");

            var sheet = ReadReport(_manager.GetReportGeneralCommission(_period1));

            Assert.Equal(1, sheet.LastRowNum);
            // Column 8 holds patron_bonus + extra_bonus = 10 + 5 = 15, so the extra bonus counts
            // toward the total.
            Assert.Equal(("Comision Total", "user2", "Apellido 2", 15.0),
                (sheet.GetRow(0).GetCell(8).StringCellValue, sheet.GetRow(1).GetCell(1).StringCellValue, sheet.GetRow(1).GetCell(3).StringCellValue, sheet.GetRow(1).GetCell(8).NumericCellValue));
        }

        [Fact]
        public void UpdateCommissionUserByCommissionId_SetsTheExtraBonus_ShownByGetDetailCommissionByCommissionId()
        {
            Network(1);
            Execute("INSERT INTO commission (commission_period_id, user_id, patron_bonus) VALUES (1, 1, 10)");

            Assert.True(_manager.UpdateCommissionUserByCommissionId(new RequestUpdateCommissionByCommissionId { CommissionId = 1, ExtraBonus = 25 }));
            var detail = _manager.GetDetailCommissionByCommissionId(new RequestCommissionId { CommissionId = 1 });

            // The total of 35 is the seeded patron bonus of 10 plus the new extra bonus of 25.
            Assert.Equal(("user1", "Periodo 1", 25.0, 35.0), (detail.UserName, detail.PeriodName, detail.ExtraBonus, detail.TotalCommission));
        }
    }
}
