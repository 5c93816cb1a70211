/*
 * Checks that the package and network-period managers return every stored row in insertion order,
 * with their ids and names.
 */
using Galletix.Data;
using Galletix.Domain;
using Xunit;

namespace Galletix.Tests
{
    public class CatalogTests : DatabaseTest
    {
        public CatalogTests(DatabaseFixture fixture) : base(fixture) { }

        [Fact]
        public void GetAllPackagesForUserEdit_ReturnsEveryPackage()
        {
            // No Network call here: these tables start empty, so the two rows are the only ones.
            Execute("INSERT INTO package (name) VALUES ('Basico'), ('Premium')");

            var packages = new PackageManager(new PackageDAL(ConnectionString)).GetAllPackagesForUserEdit();

            // Ids 1 and 2 hold because DatabaseTest truncates with RESTART IDENTITY before each
            // test.
            Assert.Equal(new[] { (1, "Basico"), (2, "Premium") }, packages.ConvertAll(p => (p.PackageId, p.Name)));
        }

        [Fact]
        public void GetNetworkPeriodForMLM_ReturnsEveryPeriod()
        {
            Execute("INSERT INTO network_period (name) VALUES ('Enero 2026'), ('Febrero 2026')");

            var periods = new NetworkPeriodManager(new NetworkPeriodDAL(ConnectionString)).GetNetworkPeriodForMLM();

            Assert.Equal(new[] { (1, "Enero 2026"), (2, "Febrero 2026") }, periods.ConvertAll(p => (p.NetworkPeriodId, p.Name)));
        }
    }
}
